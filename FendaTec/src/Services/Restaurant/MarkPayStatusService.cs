/*
 * Handles the "markpaystatus" service call, in which a cashier manually marks a pending payment on
 * a bill as paid ("1") or not paid ("0"). The request is parsed, and then the bill and its
 * matching pay-detail row are loaded by ticket code and API order code. The payment provider's
 * terminal status is queried so the manual choice cannot contradict a confirmed result. When a
 * payment is marked paid, the method sums all successful payments. A fully covered bill is
 * completed, and its tables, cart, locks and other clients are updated. A partly covered bill is
 * pushed online as "paying" instead. Every outcome, including exceptions, is returned as a
 * ServiceResult rather than thrown.
 */
using FendaTec.Dao;
using FendaTec.Actions;
using System;
using System.Linq;
using System.Security.Cryptography;
using FendaTec.Common;
using Newtonsoft.Json;
using FendaTec.Entity;
using FendaTec.Bizlogic;
using FendaTec.Models;
using FendaTec.Dao.Restaurant;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;


namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "markpaystatus")]
    public class MarkPayStatusService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(Object obj)
        {
            // The raw request is logged before parsing, so even malformed payloads leave a trace.
            FendaTec.Utils.LogHelper.AddTableLog("markpaystatus", obj.ToString());
            ServiceResult result = new ServiceResult();
            var billEntityManager = new BillEntityManager();
            var payDetailEntityManager = new PayDetailEntityManager();
            try
            {
                // Any parse failure here, or a null payload, ends in the catch block as a "system
                // exception" result.
                var markpaystatusQ = JsonConvert.DeserializeObject<MarkPayStatusRequest>(obj.ToString());

                //查询订单
                BillEntity billEntity = billEntityManager.GetFullBillByTicketCode(markpaystatusQ.ticketcode);
                // A missing bill is the only lookup miss treated as an error.
                if (billEntity == null)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "订单不存在";
                    return result;
                }

                // 查询支付明细
                PayDetailEntity payDetailEntity = payDetailEntityManager.GetPayDetailEntity(markpaystatusQ.ticketcode, markpaystatusQ.apiordercode);
                // A missing pay-detail row is reported as success with nothing changed, so
                // repeated calls for an unknown payment stay harmless.
                if (payDetailEntity == null)
                {
                    result.IsSuccess = true;
                    return result;
                }

                //请求支付方订单状态
                var ret = new EvderiaManager().QueryTerminalStatus(markpaystatusQ.ticketcode, markpaystatusQ.apiordercode);
                // The provider reply is parsed dynamically. An orderstatus of "5" is treated below
                // as "customer has paid".
                dynamic dao = JsonConvert.DeserializeObject(ret.Result);
                // A non-"1" success flag is only logged; processing continues and still uses any
                // data the reply carries.
                if (dao != null && !"1".Equals(dao.success.ToString()))
                {
                    FendaTec.Utils.LogHelper.Error(string.Format("Terminalpay异常： {0} ", dao.errorMsg.ToString()), "【支付】");
                }
                // When the reply is null or carries no data, both consistency checks are skipped
                // and the manual choice is applied as given.
                if (dao != null && dao.data != null)
                {
                    JsonConvert.DeserializeObject<QueryTerminalStatusResponse>(obj.ToString());
                    // Marking as paid is refused unless the provider reports status "5".
                    if (markpaystatusQ.manualpaystatus == "1" && dao.data.orderstatus != "5")
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "支付失败,无法人工确认已付款,请点继续查询或顾客未付款";
                        return result;
                    }
                    // Marking as unpaid is refused when the provider already reports status "5".
                    // For paytype "2" the message tells the user they cannot abandon the payment
                    // instead.
                    if (markpaystatusQ.manualpaystatus == "0" && dao.data.orderstatus == "5")
                    {
                        string erroreMsg = "顾客已付款成功，无法人工确认未付款，请点继续查询或顾客已付款";
                        if (markpaystatusQ.paytype == "2")
                        {
                            erroreMsg = "顾客已付款成功，无法放弃支付，请点继续查询";
                        }
                        result.IsSuccess = false;
                        result.ErrorMessge = erroreMsg;
                        return result;
                    }

                }


                // Only "1" changes data; a "0" that passed the checks above falls through to a
                // plain success result.
                if (markpaystatusQ.manualpaystatus == "1")
                {
                    payDetailEntity.ispay = "1";
                    payDetailEntity.paytime = StringHelper.ToDateTimeStr(DateTime.Now);
                    payDetailEntity.tradeno = markpaystatusQ.tradeno;
                    // The pay detail must be saved before the sum below, so that this payment
                    // counts toward the total.
                    payDetailEntityManager.SaveOrUpdate(payDetailEntity);
                    //‘是否已经付款完全

                    decimal paytotalamount = payDetailEntityManager.GetPaySuccessList(markpaystatusQ.ticketcode).Sum(t => StringHelper.ToDecimal(t.payamount));
                    // Completion compares all successful payments against the bill total. For
                    // example, payments of 30 and 70 against a paytotal of 100 give 100 >= 100, so
                    // the bill completes; against 120 the else branch runs.
                    if (paytotalamount >= StringHelper.ToDecimal(billEntity.paytotal))
                    {
                        // Status "10" with ticket status "cached" marks the order finished. The
                        // collected amount is the summed payments, which may exceed paytotal.
                        billEntity.orderstatus = "10";
                        billEntity.ticketstatue = "cached";
                        billEntity.saletime = payDetailEntity.paytime;
                        billEntity.ordercompletetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        billEntity.saletime = StringHelper.ToDateTimeStr(DateTime.Now);
                        billEntity.collection = paytotalamount.ToString();
                        billEntity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        // The displayed duration is derived from the seconds between the order
                        // start and completion times.
                        billEntity.ordertimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(RestaurantUtils.TimeDifferenceFroSeconds(billEntity.orderStartTime, billEntity.ordercompletetime));
                        //退菜-mantis9524-ss
                        //订单同步桌台翻台时间更新 -mantis9524-ss
                        if (billEntity.salebilloffsetflag == "1" && billEntity.offsetreason != "结错桌台")
                        {
                            // For an offset bill that is not a wrong-table correction, the timing
                            // fields are copied from the original bill, but only when that
                            // original has a charges code.
                            BillEntity orginBill = billEntityManager.GetBillInfoByTicketCode(billEntity.offsetticketcode);
                            if (orginBill != null && !string.IsNullOrEmpty(orginBill.chargescode))
                            {
                                billEntity.ordercompletetime = orginBill.ordercompletetime;
                                billEntity.saletime = orginBill.saletime;
                                billEntity.ordertimestr = orginBill.ordertimestr;
                            }
                        }
                        //退菜-mantis9524-ee
                        billEntityManager.SaveOrUpdateBillEntity(billEntity);
                        // tableno may hold several tables joined by commas. For example, "A1,A2"
                        // releases the locks of both tables on this device.
                        new LockTableOrderManager().Delete(billEntity.tableno.Split(',').ToList(), billEntity.deviceuniquecode);
                        //加单结单(支持待支付结单) s
                        if (billEntity.salebilloffsetflag == "1")
                        {
                            if (!string.IsNullOrEmpty(billEntity.offsetticketcode))
                            {
                                // For an offset bill, the original order referenced by
                                // offsetticketcode is updated online first.
                                SyncOnlineService.UpdateMianOrderStatus(billEntity.offsetticketcode, "", "1");
                            }
                            if (billEntity.offsetreason == "结错桌台")
                            {
                                // A wrong-table correction resets the tables: state "3" when
                                // auto-clean is enabled, otherwise "2". Other offset bills update
                                // this ticket's own online order instead.
                                string InitialStateStr = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";
                                UpdateTableConfigByNoService.UpdateTableStatusFor2or3(markpaystatusQ.ticketcode, billEntity.tableno.Split(',').ToList(), InitialStateStr);
                            }
                            else
                            {
                                SyncOnlineService.UpdateMianOrderStatus(markpaystatusQ.ticketcode, "", "1");
                            }
                        }
                        //加单结单(支持待支付结单) e
                        if (billEntity.salebilloffsetflag != "1")
                        {
                            // A normal bill always resets its tables with the same auto-clean
                            // rule.
                            string InitialStateStr = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";
                            UpdateTableConfigByNoService.UpdateTableStatusFor2or3(markpaystatusQ.ticketcode, billEntity.tableno.Split(',').ToList(), InitialStateStr);
                        }
                        new RestaurantShopCarManager().DeleteShopCar(markpaystatusQ.ticketcode);
                        // The cart for this ticket is cleared, and any join-table group recorded
                        // on the bill is set to status "2".
                        new AdvanceJoinTableManager().UpdateJoinTableStatus(billEntity.joincode, "2");
                        var payresult = new 
                        {
                            deviceno = markpaystatusQ.deviceid,
                            ticketcode = billEntity.ticketcode,
                            tableno = billEntity.tableno,
                            billsource = billEntity.billsource
                        };
                        //标记当前是翻台订单操作完成，通知其他客户端刷新
                        UserEntity user = LoginUserManager.Instance.UserEntity;
                        // The device key is built as shopcode_branchcode_deviceUniqueCode_1 for
                        // the logged-in user, so the notice is addressed to this terminal.
                        var forwardMsg = new MessageEntity
                        {
                            deviceno = user.shopcode + "_" + user.branchcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode + "_" + "1",
                            userid = user.userid,
                            messagetitle = "模拟订单完成推送",
                            messageservicecode = "MSGCODE-202",
                            messageextras = JsonConvert.SerializeObject(payresult)
                        };
                        // The serialized message is encoded before being embedded in the quoted
                        // script string passed to the page's msgCallback.
                        var forwardData = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(forwardMsg));// 多端通知处理订单的指令 mantis11171-ss
                        string script = "msgCallback('" + forwardData + "');";
                        // The script is started asynchronously without awaiting it, so page
                        // handling does not delay the response.
                        CefCoreServices.Engine.EvaluateScriptAsync(script);
						MainPosEcho mainPosEcho = new MainPosEcho();
                        // The same MSGCODE-202 message is also forwarded over the WebSocket
                        // channel so that other clients refresh.
                        mainPosEcho.TransferServiceWs("MSGCODE-202", JsonConvert.SerializeObject(forwardMsg));// 多端通知处理订单的指令 mantis11171-ee
                        var CheckLocalBill = new NativeMethod();
                        CheckLocalBill.CheckLocalBill();

                    }
                    else
                    {
                        // A partly paid offset bill is left unchanged, apart from its saved pay
                        // detail.
                        if (billEntity.salebilloffsetflag != "1")
                        {
                            //把订单从本地传输到线上
                            billEntity.orderstatus = "7";
                            billEntity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                            ServiceResult syncResult = SyncOnlineService.SaveTableOrder(billEntity, null);
                            if (syncResult.IsSuccess)
                            {
                                // The online sync's returned data is stored as checksaletime, and
                                // the bill is saved locally only when the sync succeeds.
                                billEntity.checksaletime = syncResult.Data.ToString();
                                billEntityManager.SaveOrUpdateBillEntity(billEntity);
                                // The MSGCODE-301 "paying" notice is sent only for bills bound to
                                // a table, through both the embedded page and the WebSocket
                                // channel.
                                if (!string.IsNullOrEmpty(billEntity.tableno))
                                {
                                    UserEntity usersycn = LoginUserManager.Instance.UserEntity;
                                    var forwardMsgsycn = new
                                    {
                                        deviceno = markpaystatusQ.deviceid,
                                        ticketcode = billEntity.ticketcode,
                                        tableno = billEntity.tableno,
                                        billsource = billEntity.billsource
                                    };
                                    var forwardMsgEntity = new MessageEntity
                                    {
                                        deviceno = usersycn.shopcode + "_" + usersycn.branchcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode + "_" + "1",
                                        userid = usersycn.userid,
                                        messagetitle = "模拟APP点单(支付中)推送",
                                        messageservicecode = "MSGCODE-301",
                                        messageextras = JsonConvert.SerializeObject(forwardMsgsycn)
                                    };

                                    var forwardData = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(forwardMsgEntity));// 多端通知处理订单的指令 mantis11171-ss
                                    string script = "msgCallback('" + forwardData + "');";
                                    CefCoreServices.Engine.EvaluateScriptAsync(script);// 多端通知处理订单的指令 mantis11171-ee
									new MainPosEcho().TransferServiceWs("MSGCODE-301", JsonConvert.SerializeObject(forwardMsgEntity));// 多端通知处理订单的指令 mantis11171-ee
                                }
                            }
                        }

                    }

                }

                // Reaching this line means every applied step finished without throwing. A failed
                // online sync above still returns success here.
                result.IsSuccess = true;

            }
            catch (Exception e)
            {
                FendaTec.Utils.LogHelper.Error("getAppTableOpenDetails err", e);
                result.IsSuccess = false;
                // The exception text is appended to the user-facing error message.
                result.ErrorMessge = "系统异常:" + e.Message;
            }
            return result;
        }

    }

}
