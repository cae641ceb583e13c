/*
 * Handles the "queryTerminalStatus" service call, which polls whether one payment record (found by
 * ticket code and API order code) has been paid and, once the bill is fully paid, closes that
 * bill. The record is marked paid in one of three ways: it is already flagged paid, its code type
 * or pay type is one of two values that count as paid without asking anyone, or a remote query
 * through EvderiaManager reports order status "5". The record is then saved, and the sum of the
 * bill's successful payments is compared with the bill's paytotal. A full non-prepay payment
 * closes the bill, frees its tables, clears its cart and pushes a completion message. A partial
 * payment on a normal bill saves it online as status 7 and pushes an in-payment message. All work
 * runs under one static lock.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 查询终端的支付状态(不用上送全单信息)
    /// </summary>
    [ServiceMapper(Mapper = "queryTerminalStatus")]
    public class QueryTerminalStatusService : ServiceSupplyLogic
    {
        /// <summary>
        /// Shared by every instance, so concurrent polls run one at a time and two polls for the
        /// same ticket cannot both pass the paid-amount check and close the bill twice.
        /// </summary>
        static readonly object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            // Logged before taking the lock, so a request is recorded even while it waits behind
            // another poll.
            LogHelper.AddTableLog("queryTerminalStatus", obj.ToString());
            lock (Lock)
            {
                var result = JsonConvert.DeserializeObject<TerminalPayRequest>(obj.ToString());
                ServiceResult so = new ServiceResult();
                // Bill reads and writes go through a manager bound to the currently logged-in
                // user.
                BillEntityManager bll = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                try
                {
                    PayDetailEntityManager pd = new PayDetailEntityManager();
                    // A null result means no record matches both codes, and the call fails without
                    // touching the bill.
                    PayDetailEntity payDetail = pd.GetPayDetailEntity(result.ticketcode, result.apiordercode);
                    if (payDetail == null)
                    {
                        so.IsSuccess = false;
                        so.ErrorMessge = "订单不存在";
                        return so;
                    }
                    // An already-paid record returns at once when the bill is no longer open (0, 7
                    // or 15) or would not close, so repeated polling does not re-run the closing steps.
                    // Otherwise it goes on to the closing steps with its status "5".
                    if (payDetail.ispay == Constant.Ispay_1)
                    {
                        payDetail.orderstatus = "5";
                        var paidBill = bll.GetFullBillByTicketCode(result.ticketcode);
                        if (paidBill == null || !(paidBill.orderstatus == "0" || paidBill.orderstatus == "7" || paidBill.orderstatus == "15") || payDetail.isprepay == "1"
                            || pd.GetPaySuccessList(result.ticketcode).Sum(t => StringHelper.ToDecimal(t.payamount)) < StringHelper.ToDecimal(paidBill.paytotal))
                        {
                            // This early return skips the save at the end, so the in-memory status
                            // "5" is sent back but never persisted.
                            so.Data = payDetail;
                            so.IsSuccess = true;
                            return so;
                        }
                    }
                    else if (payDetail.codetype == "2" || payDetail.paytypecode == "60000")
                    {
                        // Records of these two kinds are marked paid with the current time and are
                        // never sent to the remote query.
                        payDetail.ispay = Constant.Ispay_1;
                        payDetail.paytime = StringHelper.ToDateTimeStr(DateTime.Now);
                        payDetail.orderstatus = "5";
                    }
                    else
                    {
                        // The reply's Result is taken as JSON text and read dynamically, so a
                        // missing member or a null success field throws and ends in the catch
                        // below.
                        var rsp = new EvderiaManager().QueryTerminalStatus(result.ticketcode, result.apiordercode);
                        LogHelper.Info("queryTerminalStatus rsp:" + rsp.Result);
                        dynamic terminalpay = JsonConvert.DeserializeObject(rsp.Result);
                        // A reply whose success is not "1" is only logged; its data is still
                        // checked below.
                        if (terminalpay != null && !"1".Equals(terminalpay.success.ToString()))
                        {
                            LogHelper.Error(string.Format("Terminalpay异常： {0} ", terminalpay.errorMsg.ToString()), "【支付】");
                        }
                        if (terminalpay != null && terminalpay.data != null)
                        {
                            // Only remote status "5" copies the remote trade details onto the
                            // record. Any other status leaves it unpaid, and it is still saved and
                            // returned unchanged.
                            if (terminalpay.data.orderstatus == "5")
                            {
                                payDetail.ispay = Constant.Ispay_1;
                                payDetail.paytime = StringHelper.ToDateTimeStr(DateTime.Now);
                                payDetail.ordercode = terminalpay.data.ordercode;
                                payDetail.payaccount = terminalpay.data.payaccount;
                                payDetail.tradeno = terminalpay.data.tradeno;
                                payDetail.balance = terminalpay.data.balance;
                                payDetail.subpaytypecode = terminalpay.data.subpaytypecode;
                                payDetail.subpaytypename = terminalpay.data.subpaytypename;
                                payDetail.orderstatus = "5";
                            }
                        }
                    }
                    // Saved before the sum is taken, so a payment just marked paid is counted in
                    // the total.
                    pd.SaveOrUpdate(payDetail);
                    // For example, with paytotal 100, an earlier paid record of 60 and this one of
                    // 40, the sum is 100, which is at least 100, so the bill closes.
                    decimal paiedamount = pd.GetPaySuccessList(result.ticketcode).Sum(t => StringHelper.ToDecimal(t.payamount));
                    var fullbill = bll.GetFullBillByTicketCode(result.ticketcode);
                    if (payDetail.orderstatus == Constant.PayDetail_OrderStatus_5)
                    {
                        // Prepay records never close the bill here, even when the sum covers
                        // paytotal.
                        if (paiedamount >= StringHelper.ToDecimal(fullbill.paytotal) && payDetail.isprepay != "1")
                        {
                            LogHelper.Info("queryTerminalStatus 支付完成更新数据:" + result.ticketcode);
                            // The bill gets status 10 and is marked "cached", and its completion
                            // and update times are set to now.
                            fullbill.orderstatus = Constant.PayDetail_OrderStatus_10;
                            fullbill.ticketstatue = "cached";
                            fullbill.saletime = payDetail.paytime;
                            fullbill.ordercompletetime = StringHelper.ToDateTimeStr(DateTime.Now);
                            fullbill.saletime = StringHelper.ToDateTimeStr(DateTime.Now);
                            fullbill.collection = paiedamount.ToString();
                            fullbill.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                            // The elapsed time runs from orderStartTime to the new completion
                            // time, in seconds, and is turned into an hours-and-minutes string.
                            fullbill.ordertimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(
                                RestaurantUtils.TimeDifferenceFroSeconds(
                                fullbill.orderStartTime, fullbill.ordercompletetime));
                            // An offset bill takes its completion time, sale time and duration
                            // from the bill named by offsetticketcode. This happens only when that
                            // bill exists and has a chargescode, and never when the reason is the
                            // wrong-table value.
                            if (fullbill.salebilloffsetflag == "1"
                                && fullbill.offsetreason != "结错桌台")
                            {
                                //取正单的时间信息
                                var mainBill = bll.GetBillInfoByTicketCode(fullbill.offsetticketcode);
                                if (mainBill != null && !string.IsNullOrEmpty(mainBill.chargescode))
                                {
                                    fullbill.ordercompletetime = mainBill.ordercompletetime;
                                    fullbill.saletime = mainBill.saletime;
                                    fullbill.ordertimestr = mainBill.ordertimestr;
                                }
                            }
                            // The bill is saved first; the table, cart and notification steps
                            // below all read from this closed bill.
                            bll.SaveOrUpdateBillEntity(fullbill);
                            LockTableOrderManager lockMgr = new LockTableOrderManager();
                            // tableno may hold several comma-separated tables; locks for each one
                            // on the bill's device are removed.
                            lockMgr.Delete(fullbill.tableno.Split(',').ToList(), fullbill.deviceuniquecode);
                            // On an offset bill, the main order named by offsetticketcode is set
                            // to Orderstatus1 online. The wrong-table case resets the tables
                            // instead, and every other case also sets this ticket's own online
                            // status.
                            if (fullbill.salebilloffsetflag == "1")
                            {
                                if (!string.IsNullOrEmpty(fullbill.offsetticketcode))
                                {
                                    SyncOnlineService.UpdateMianOrderStatus(fullbill.offsetticketcode, "", Constant.Orderstatus1, "", "");
                                }
                                if (fullbill.offsetreason == "结错桌台")
                                {
                                    var upstatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? Constant.TableStatus_Status_3 : Constant.TableStatus_Status_2;

                                    UpdateTableConfigByNoService.UpdateTableStatusFor2or3(result.ticketcode, fullbill.tableno.Split(',').ToList(), upstatus);
                                }
                                else
                                {
                                    SyncOnlineService.UpdateMianOrderStatus(result.ticketcode, "", Constant.Orderstatus1, "", "");
                                }
                            }

                            // A normal bill frees its tables: status 3 when automatic table
                            // cleaning is "1", otherwise status 2.
                            if (fullbill.salebilloffsetflag != "1")
                            {
                                var upstatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? Constant.TableStatus_Status_3 : Constant.TableStatus_Status_2;
                                UpdateTableConfigByNoService.UpdateTableStatusFor2or3(result.ticketcode, fullbill.tableno.Split(',').ToList(), upstatus);
                            }
                            RestaurantShopCarManager shopcarMgr = new RestaurantShopCarManager();
                            // The cart for this ticket is cleared and the joined-table group is
                            // set to status 2, so neither stays tied to a finished bill.
                            shopcarMgr.DeleteShopCar(result.ticketcode);
                            AdvanceJoinTableManager adMgr = new AdvanceJoinTableManager();
                            adMgr.UpdateJoinTableStatus(fullbill.joincode, Constant.JOINTABLE_STATUS_2);

                            var messageentity = new
                            {
                                deviceid = result.deviceid,
                                ticketcode = fullbill.ticketcode,
                                tableno = fullbill.tableno,
                                billsource = fullbill.billsource
                            };
                            //发送订单完成推送
                            UserEntity userModel = LoginUserManager.Instance.UserEntity;
                            // The target device id is built as
                            // shopcode_branchcode_deviceuniquecode_1 from the logged-in user and
                            // the bill's device.
                            var date = new MessageEntity
                            {
                                deviceno = userModel.shopcode + "_" + userModel.branchcode + "_" + fullbill.deviceuniquecode + "_1",
                                userid = userModel.userid,
                                messagetitle = "模拟订单完成推送",
                                messageservicecode = "MSGCODE-202",
                                messageextras = JsonConvert.SerializeObject(messageentity)
                            };
                            // The serialized message is encoded so it can sit inside the
                            // single-quoted string of the msgCallback script below.
                            var wsMessage = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(date));

                            //向cashier端转发一下
                            new MainPosEcho().TransferServiceWs("MSGCODE-202", JsonConvert.SerializeObject(date));
                            //向友柜机
                            if (fullbill.deviceuniquecode != EnvironmentCache.Instance.DeviceUniqueCode)
                            {
                                string wsMessageEx = "msgCallback('" + wsMessage + "');";

                                CefCoreServices.Engine.EvaluateScriptAsync(wsMessageEx);
                            }

                            //检查是否有未同步的账单
                            new NativeMethod().CheckLocalBill();
                        }
                        else
                        {
                            //如果是正单，需要进行 checksaletime 校验，所以需要保存后再通过 SyncOnlineService 进行结算，
                            if (fullbill.salebilloffsetflag != "1")
                            {
                                fullbill.orderstatus = Constant.PayDetail_OrderStatus_7;
                                fullbill.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                                var responsion = SyncOnlineService.SaveTableOrder(fullbill);
                                // On failure the bill is not saved locally and no message is sent;
                                // the record is still returned as a success below.
                                if (responsion.IsSuccess)
                                {
                                    fullbill.checksaletime = responsion.Data.ToString();
                                    bll.SaveOrUpdateBillEntity(fullbill);
                                    // The in-payment message needs a table. Unlike the completion
                                    // message, it goes into the local browser engine whatever
                                    // device owns the bill, and it also carries isprepay.
                                    if (!string.IsNullOrEmpty(fullbill.tableno))
                                    {
                                        //向友柜机
                                        var messageentity = new
                                        {
                                            deviceid = result.deviceid,
                                            ticketcode = fullbill.ticketcode,
                                            tableno = fullbill.tableno,
                                            billsource = fullbill.billsource,
                                            isprepay=payDetail.isprepay
                                        };
                                        UserEntity userModel = LoginUserManager.Instance.UserEntity;
                                        var date = new MessageEntity
                                        {
                                            deviceno = userModel.shopcode + "_" + userModel.branchcode + "_" + fullbill.deviceuniquecode + "_1",
                                            userid = userModel.userid,
                                            messagetitle = "模拟APP点单(支付中)推送",
                                            messageservicecode = "MSGCODE-301",
                                            messageextras = JsonConvert.SerializeObject(messageentity)
                                        };

                                        var wsMessage = CefCoreServices.EncodeScriptParam(JsonConvert.SerializeObject(date));
                                        //向cashier端转发一下
                                        new MainPosEcho().TransferServiceWs("MSGCODE-301", JsonConvert.SerializeObject(date));

                                        string wsMessageEx = "msgCallback('" + wsMessage + "');";

                                        CefCoreServices.Engine.EvaluateScriptAsync(wsMessageEx);
                                    }
                                }
                            }
                        }
                    }
                    // The record is returned whether or not it ended up paid, so the caller reads
                    // ispay and orderstatus to decide whether to keep polling.
                    so.Data = payDetail;
                    so.IsSuccess = true;
                    return so;
                }
                catch (Exception ex)
                {
                    // Any exception inside the lock, including from dynamic reads or a missing
                    // bill, becomes a failed result carrying the exception message, and the lock
                    // is released on return.
                    LogHelper.Error("queryTerminalStatus err", ex);
                    so.IsSuccess = false;
                    so.ErrorMessge = "系统异常:" + ex.Message;
                    return so;
                }
            }
        }
    }
}
