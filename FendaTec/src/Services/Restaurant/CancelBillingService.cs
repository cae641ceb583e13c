/*
 * Cancels a restaurant bill found by ticket code, and refuses if any of its tables is locked by
 * another device. On success it marks the bill cancelled and saves it. It then updates the cloud
 * for an offset bill, updates the table statuses, rechecks local bills and releases reserved
 * stock, returning that release's result. Once a bill is found, and unless a lock refusal stops
 * it, a finally block pushes an MSGCODE-203 message to the embedded browser and the WebSocket
 * channel. CancelBilling replays an incoming message through the same Fun, and does so only on the
 * main POS.
 */
using System;
using System.Linq;
using FendaTec.Actions;
using System.Web;
using FendaTec.Entity;
using FendaTec.Common;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Services.Restaurant;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Dao.Restaurant;
using FendaTec.Bizlogic;
using FendaTec.Services.Restaurant.Request;
using System.Data.SQLite;
using FendaTec.Core;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;
namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "cancelBilling")]
    public class CancelBillingService : ServiceSupplyLogic
    {
        /// <param name="obj">
        /// {"deviceid":"xxx","ticketcode":"xxxx","tableno":"1","totablename":"1", "ordermsgtype":"xxx"}
        /// </param>
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            // The raw request is logged before it is parsed, so a request whose JSON fails to
            // deserialize is still recorded; that parse sits outside the try, so its exception
            // reaches the caller.
            LogHelper.AddTableLog("cancelBilling", obj.ToString());
            ServiceResult serviceResult = new ServiceResult();
            CancelBillingRequest request = JsonConvert.DeserializeObject<CancelBillingRequest>(obj.ToString());
            LockTableOrderManager lockManager = new LockTableOrderManager();
            BillEntityManager billManager = new BillEntityManager(LoginUserManager.Instance.UserEntity);
            // The bill is loaded before the try. If no bill matches the ticket code, both the try
            // body and the finally push are skipped and the new, unfilled result is returned.
            BillEntity bill = billManager.GetBillByTicketCode(request.ticketcode);
            try
            {
                if (bill != null)
                {
                    // A bill can span several tables listed in tableno with commas, e.g. "1,2".
                    // Each table's lock is checked, and the first lock held by another device
                    // stops the whole cancel.
                    foreach (var no in bill.tableno.Split(',').ToList())
                    {
                        LockTableOrderEntity lockEntity = lockManager.GetEntityData(no);
                        // The cancel is refused only when a lock exists, both device ids are
                        // non-empty and they differ. A missing lock, an empty device id on either
                        // side, or the same device lets it proceed. CancelBilling sends no
                        // deviceid, so it never hits this refusal.
                        if (lockEntity != null && !string.IsNullOrEmpty(lockEntity.deviceid) && !string.IsNullOrEmpty(request.deviceid) && lockEntity.deviceid != request.deviceid)
                        {
                            serviceResult.ErrorMessge = "当前桌台已进入结账状态";
                            serviceResult.IsSuccess = false;
                            bill = null;
                            return serviceResult;
                        }
                    }
                    // Status "20" is written for the ticket right away, before the in-memory bill
                    // is changed and saved in full below.
                    new BillEntityManager().UpdateBillOrderStatusColumns("20", request.ticketcode);

                    // 如果开启了自动清台
                    string tablestatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";

                    string ordermsgtype = request.ordermsgtype;
                    string totablename = request.totablename;

                    // Completion and sale times both take the current time. ordertimestr is then
                    // the span from orderStartTime to that completion time, converted from seconds
                    // to hours and minutes.
                    bill.orderstatus = "20";
                    bill.ticketstatue = "cached";
                    bill.ordercompletetime = StringHelper.ToDateTimeStr(DateTime.Now);
                    bill.saletime = StringHelper.ToDateTimeStr(DateTime.Now);
                    // The cancel remark, cashier and device fields are copied from the request
                    // over whatever the bill held, so a field the request omits becomes null.
                    bill.cancelremark = request.cancelremark;
                    bill.username = request.username;
                    bill.cashierid = request.cashierid;
                    bill.cashiername = request.cashiername;
                    bill.cashiertelephone = request.cashiertelephone;
                    bill.devicecode = request.devicecode;
                    bill.deviceuniquecode = request.deviceid;
                    bill.ordertimestr = RestaurantUtils.ConvertSecondsToHoursMinutes(RestaurantUtils.TimeDifferenceFroSeconds(bill.orderStartTime, bill.ordercompletetime));
                    // The bill is saved before the commodity quantities are rewritten below, so
                    // those rewrites reach only the stock release and not this save.
                    billManager.SaveOrUpdateBillEntity(bill);
                    // 同步云端
                    if (bill.salebilloffsetflag == "1" && !string.IsNullOrEmpty(bill.offsetticketcode))
                    {
                        // This runs only for an offset bill with a non-empty offset ticket code,
                        // and the cloud update targets that offset ticket rather than this one.
                        Services.Restaurant.SyncOnlineService.UpdateMianOrderStatus(bill.offsetticketcode, "", "1", "", "");
                    }

                    // tablestatus is "3" when RestaurantAutoCleanTable is "1" and "2" for any
                    // other value, including null. It is applied to every table in the bill's
                    // list.
                    UpdateTableConfigByNoService.UpdateTableStatusFor2or3(request.ticketcode, bill.tableno.Split(',').ToList(), tablestatus, ordermsgtype, totablename);
                    NativeMethod nativeMethod = new NativeMethod();
                    nativeMethod.CheckLocalBill();
                    // 调用云端时，会用商品数量， 但是本地会修改原始下单数量
                    foreach (var item in bill.commoditys)
                    {
                        // The stock release uses the actual storage quantity and unit when they
                        // are set, and otherwise the sale quantity and current unit. For example,
                        // actualstoragenum null and salenums 3 give num 3.
                        item.num = item.actualstoragenum ?? item.salenums;
                        item.unitcode = item.actualstorageunitcode ?? item.unitcode;
                        item.unitname = item.actualstorageunitname ?? item.unitname;
                    }
                    var releaseStorage = OccupationReleaseStorageService.OccupationReleaseStorage(new OccupationReleaseStorageRequest()
                    {
                        ticketcode = request.ticketcode,
                        saletime = bill.saletime,
                        orderno = bill.orderno,
                        businesstype = "4",
                        commoditys = bill.commoditys
                    });
                    // The stock release result becomes the method's result, so a failed release
                    // reports failure even though the bill and tables were already updated.
                    return releaseStorage;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above becomes a failed result carrying the exception
                // message. Steps already done are not undone here.
                LogHelper.Error("cancelBilling err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
            }
            finally
            {
                // Finally runs after every exit once a bill was found; the lock refusal above
                // clears the bill, so MSGCODE-203 is pushed on every other exit.
                if (bill != null)
                {
                    var extrasBean = new { request.deviceid, bill.ticketcode, bill.tableno, request.totablename, request.ordermsgtype, bill.billsource };
                    var userEntity = LoginUserManager.Instance.UserEntity;
                    MessageEntity messageEntity = new MessageEntity();
                    // The target device key has the form shopcode_branchcode_deviceid_1, built
                    // from the logged-in user and the requesting device.
                    messageEntity.deviceno = userEntity.shopcode + "_" + userEntity.branchcode + "_" + request.deviceid + "_1";
                    messageEntity.userid = userEntity.userid;
                    messageEntity.messagetitle = "模拟撤台推送";
                    messageEntity.messageservicecode = "MSGCODE-203";
                    messageEntity.messageextras = Newtonsoft.Json.JsonConvert.SerializeObject(extrasBean);
                    var msgEntitySerialize = Newtonsoft.Json.JsonConvert.SerializeObject(messageEntity);
                    var encode = CefCoreServices.EncodeScriptParam(msgEntitySerialize);
                    // The browser callback runs only when the request came from a device other
                    // than this one. The WebSocket forward below runs in either case.
                    if (request.deviceid != EnvironmentCache.Instance.DeviceUniqueCode)
                    {
                        var script = "msgCallback('" + encode + "');";
                        CefCoreServices.Engine.EvaluateScriptAsync(script);
                    }

                    new MainPosEcho().TransferServiceWs("MSGCODE-203", Newtonsoft.Json.JsonConvert.SerializeObject(messageEntity));
                }

            }
            return serviceResult;
        }

        public static void CancelBilling(string msg)
        {
            // Only the main POS processes relayed cancels; any other terminal returns at once.
            if (!RuntimeContext.Instance.IsMainPos)
            {
                return;
            }
            var messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageEntity>(msg);
            var extrasBean = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras);
            // The null-conditional reads stop a null extras object from throwing; ticketcode and
            // tableno are then null.
            string ticketcode = extrasBean?.ticketcode;
            string tableno = extrasBean?.tableno;
            //以桌台优先
            if (string.IsNullOrEmpty(tableno))
            {
                // When the extras carry no table number, the message content is used instead.
                tableno = messageEntity.messageecontent;
            }
            var userEntity = LoginUserManager.Instance.UserEntity;
            CancelBillingRequest request = new CancelBillingRequest()
            {
                shopcode = userEntity.shopcode,
                branchcode = userEntity.branchcode,
                ticketcode = ticketcode,
                tableno = tableno
            };
            // Fun's result is discarded, so failures surface only through its logging.
            new CancelBillingService().Fun(JsonConvert.SerializeObject(request));
        }
    }
}
