/*
 * Handles a save request for a restaurant table order. It decodes a Base64 bill JSON and merges it
 * with any stored bill that has the same ticket code. It then checks the bill against table locks
 * and a sale-time stamp, syncs it online, stores it locally and updates the per-table
 * configuration. Last, it pushes a MSGCODE-189 message to the browser engine and over WebSocket.
 * The check (CheckOrderWithLock) and the local save (SaveTableOrderWithLock) each take the shared
 * static Lock, but in separate sections, with the online sync between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using static FendaTec.Services.HttpListener.WebSocketServerHost;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    using System.Threading;
    using FendaTec.Common;
    using FendaTec.Core;
    using FendaTec.Dao;
    using FendaTec.Dao.Restaurant;
    using FendaTec.Manager;
    using FendaTec.Models.Restaurant;
    using FendaTec.Services.Bill;
    using FendaTec.Services.Restaurant.Request;
    using FendaTec.Utils;

    /// <summary>
    /// The class holds no instance state; the only shared state is the static Lock used by the two
    /// static lock methods.
    /// </summary>
    [ServiceMapper(Mapper = "saveTableOrder")]
    public class SaveTableOrderService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                LockTableOrderManager lockTableOrderManager = new LockTableOrderManager();
                var user = LoginUserManager.Instance.UserEntity;
                var billDao = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                var tableConfigManager = new RestaurantTableConfigManager();
                SaveTableOrderRequest req = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveTableOrderRequest>(obj.ToString());

                // The decoded bill JSON is logged before parsing, so a payload that then fails to
                // deserialize is still recorded in the table log.
                string billDatailsJson = RestaurantUtils.Base64ToString(req.billInfo);
                LogHelper.AddTableLog("saveTableOrder", billDatailsJson);
                var billInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<BillEntity>(billDatailsJson);
                // A JSON literal null deserializes to null here and ends the call with a
                // data-error message before anything is stored.
                if (billInfo == null)
                {
                    result.ErrorMessge = "订单数据异常";
                    result.IsSuccess = false;
                    return result;
                }

                if (string.IsNullOrEmpty(req.tableno))
                {
                    req.tableno = billInfo.tableno;
                }

                if (string.IsNullOrEmpty(req.ticketcode))
                {
                    req.ticketcode = billInfo.ticketcode;
                }

                // The list is captured before the merge with the stored bill, so a table number
                // copied from the stored bill adds no entries here. A null tableno gives an empty
                // list; "A1,A2" gives ["A1","A2"], and an empty string gives one empty entry.
                var tableList = billInfo.tableno == null ? new List<string>() : billInfo.tableno.Split(',').ToList();

                // The ticket code decides whether this is a new bill or an update of one already
                // saved locally.
                BillEntity oldbillInfo = billDao.GetBillByTicketCode(billInfo.ticketcode);
                if (oldbillInfo == null)
                {
                    // Only a new, non-offset bill gets a generated order number; an offset bill
                    // keeps whatever orderno it arrived with.
                    if (billInfo.salebilloffsetflag != "1")
                    {
                        // orderno
                        billInfo.orderno = GetOrderNo(billInfo);
                    }
                }
                else
                {
                    // For an existing bill, empty incoming orderno, tableno and tablename are
                    // filled from the stored copy.
                    if (string.IsNullOrEmpty(billInfo.orderno))
                    {
                        billInfo.orderno = oldbillInfo.orderno;
                    }

                    if (string.IsNullOrEmpty(billInfo.tableno))
                    {
                        billInfo.tableno = oldbillInfo.tableno;
                    }

                    if (string.IsNullOrEmpty(billInfo.tablename))
                    {
                        billInfo.tablename = oldbillInfo.tablename;
                    }

                    // The offset fields always come from the stored bill, so this call cannot
                    // change the offset state of a bill that already exists. orderstatus keeps the
                    // incoming value only when the stored one is null.
                    billInfo.offsetticketcode = oldbillInfo.offsetticketcode;
                    billInfo.offsetreason = oldbillInfo.offsetreason;
                    billInfo.salebilloffsetflag = oldbillInfo.salebilloffsetflag;
                    billInfo.orderstatus = oldbillInfo.orderstatus ?? billInfo.orderstatus;

                    billInfo.ticketstatue = oldbillInfo.ticketstatue ?? "local";
                    // A stored bill already flagged as offset is forced to order status "15"
                    // (cancelled), whatever status was sent.
                    if (oldbillInfo.salebilloffsetflag == "1")
                    {
                        //订单状态-已取消订单
                        billInfo.orderstatus = "15";
                    }
                }

                //订单同步前校验
                result = CheckOrderWithLock(billInfo, oldbillInfo);
                // A failed check returns before any sync, save or table update.
                if (!result.IsSuccess)
                {
                    return result;
                }

                // A bill with no table number keeps its pay details with the card-count deduction
                // zeroed; a bill on a table has its pay details dropped.
                if (string.IsNullOrEmpty(billInfo.tableno))
                {
                    //寄存,订单次数-会员抵扣次数
                    billInfo.paydetails.ForEach(i => { i.countcardnums = "0"; });
                }
                else
                {
                    billInfo.paydetails = new List<PayDetailEntity>();
                }

                // Null remark, assistant codes and card counts are normalised so the stored bill
                // never carries nulls in these fields.
                billInfo.commoditys.ForEach(i =>
                {
                    i.remark = i.remark ?? string.Empty;
                    i.assistantcodelist = i.assistantcodelist ?? string.Empty;
                    i.countcardnums = i.countcardnums ?? "0";
                });

                billInfo.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                billInfo.changedutycode = RuntimeContext.Instance.ChangeDutyCode;

                List<BillTableDetailsEntity> tableDetailsEntities = null;
                // Per-table details are parsed only for joined orders (non-empty joincode);
                // otherwise every table uses the bill's own eatnum.
                if (!string.IsNullOrEmpty(billInfo.tabledetails) && !string.IsNullOrEmpty(billInfo.joincode))
                {
                    tableDetailsEntities = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BillTableDetailsEntity>>(billInfo.tabledetails);
                }

                //餐食
                string ismeal = billInfo.commoditys.Count(t => t.spucode != "bjf00000001" && t.spucode != "cjf00000001") > 0 ? "0" : "1";
                // ismeal above is "0" when any commodity has a spucode other than the two listed
                // fee codes, and "1" otherwise, including when there are no commodities.
                var configEntityList = new List<RestaurantTableConfigEntity>();
                // Table configs are refreshed only for bills that are not offset (flag empty or
                // "0").
                if (string.IsNullOrEmpty(billInfo.salebilloffsetflag) || billInfo.salebilloffsetflag == "0")
                {
                    foreach (string tableno in tableList)
                    {
                        RestaurantTableConfigEntity tableConfig = new RestaurantTableConfigManager().GetTableConfigInfo(tableno);
                        string eatnum = billInfo.eatnum;
                        // For a joined order, a table that is absent from the detail list gets a
                        // null eatnum.
                        if (!string.IsNullOrEmpty(billInfo.joincode) && tableDetailsEntities != null && tableDetailsEntities.Count > 0)
                        {
                            eatnum = tableDetailsEntities.FirstOrDefault(t => t.tableno == tableno)?.eatnum;
                        }

                        // Table numbers with no stored config are skipped without error.
                        if (tableConfig != null)
                        {
                            tableConfig.diningTime = billInfo.orderStartTime;
                            tableConfig.appointmentStatus = "1";
                            tableConfig.eatnum = eatnum;
                            tableConfig.ismeal = ismeal;
                            tableConfig.isjoin = !string.IsNullOrEmpty(billInfo.joincode) ? "1" : "0";
                            tableConfig.ismerge = billInfo.ismerge;
                            tableConfig.isturntable = billInfo.isturntable;

                            // Merge and turn-table are kept exclusive, and the turn-table block
                            // runs last and wins. With ismerge "1" and isturntable "1", the first
                            // block sets isturntable "0", then the second sets isturntable "1" and
                            // ismerge "0".
                            if (!string.IsNullOrEmpty(billInfo.ismerge) && billInfo.ismerge == "1")
                            {
                                tableConfig.ismerge = billInfo.ismerge;
                                if (billInfo.ismerge == "1")
                                {
                                    tableConfig.isturntable = "0";
                                }
                            }

                            if (!string.IsNullOrEmpty(billInfo.isturntable))
                            {
                                tableConfig.isturntable = billInfo.isturntable;
                                if (billInfo.isturntable == "1")
                                {
                                    tableConfig.ismerge = "0";
                                }
                            }

                            tableConfig.orderPrice = billInfo.orderPrice;
                            tableConfig.presettletime = billInfo.presettletime;
                            tableConfig.tableTicketcode = billInfo.ticketcode;

                            configEntityList.Add(tableConfig);
                        }
                    }
                }

                // Offset bills that skip the online sync still go on to be saved locally with this
                // success flag.
                result.IsSuccess = true;
                // Offset bills sync only when the offset reason is the wrong-table case ("结错桌台").
                if (billInfo.salebilloffsetflag != "1" || billInfo.offsetreason == "结错桌台")
                {
                    // For a 4G order the raw Base64 payload is passed to the sync along with the
                    // parsed bill.
                    if (req.is4GOrder == "1")
                    {
                        result = SyncOnlineService.SaveTableOrder(billInfo, req.billInfo);
                    }
                    else
                    {
                        result = SyncOnlineService.SaveTableOrder(billInfo, null);
                    }
                }

                if (result.IsSuccess)
                {
                    // On success for a non-offset bill, the sync result's Data becomes the new
                    // checksaletime, so it must be non-null. CheckOrderWithLock compares this
                    // stamp on the next save to detect edits from another device. For offset bills
                    // the existing stamp is returned as Data instead.
                    if (billInfo.salebilloffsetflag != "1")
                    {
                        billInfo.checksaletime = result.Data.ToString();
                    }
                    else
                    {
                        result.Data = billInfo.checksaletime;
                    }
                    // The bill is stored before table configs are updated, and both happen only
                    // after a successful sync.
                    SaveTableOrderWithLock(billInfo);
                    if (configEntityList.Count > 0)
                    {
                        tableConfigManager.UpdateEntity(configEntityList);
                    }

                    List<string> detailcods = new List<string>();
                    if (billInfo.commoditys != null && billInfo.commoditys.Count > 0)
                    {
                        // Only commodities flagged ifnewcom "1" are reported as new detail codes
                        // in the push message.
                        detailcods = billInfo.commoditys.Where(t => t.ifnewcom == "1").Select(t => t.detailcode).ToList();
                    }

                    var lockUserName = GetLockUserName(billInfo);
                    
                    var extraObject = new { deviceId = billInfo.deviceuniquecode, ticketCode = billInfo.ticketcode, detailCodesNew = detailcods, tableNo = billInfo.tableno, billSource = billInfo.billsource, fromTableName = billInfo.fromtablename, oldTicketCode = billInfo.oldticketcode, orderMsgType = billInfo.ordermsgtype, updateCommodityList = billInfo.updatecommoditylist, lockUserName = lockUserName };

                    // deviceno joins shop code, branch code and the originating device code with
                    // underscores and a trailing "_1".
                    var messageEntity = new MessageEntity()
                    {
                        deviceno = user.shopcode + "_" + user.branchcode + "_" + billInfo.deviceuniquecode + "_1",
                        userid = user.userid,
                        messagetitle = "模拟APP点单推送",
                        messageservicecode = "MSGCODE-189",
                        messageextras = Newtonsoft.Json.JsonConvert.SerializeObject(extraObject),
                    };
                    // The JSON is encoded so it can be embedded inside the single-quoted argument
                    // of the script below.
                    var messageObject = CefCoreServices.EncodeScriptParam(Newtonsoft.Json.JsonConvert.SerializeObject(messageEntity));
                    // The browser callback runs only when the order came from a different device.
                    // The script is started without awaiting, so its outcome does not affect the
                    // returned result.
                    if (billInfo.deviceuniquecode != EnvironmentCache.Instance.DeviceUniqueCode)
                    {
                        var script = $"msgCallback('{messageObject}');";
                        CefCoreServices.Engine.EvaluateScriptAsync(script);
                    }
                    var temp = Newtonsoft.Json.JsonConvert.SerializeObject(messageEntity);
                    // The WebSocket transfer is sent for every successful save, whatever device
                    // the order came from.
                    new MainPosEcho().TransferServiceWs("MSGCODE-189", temp);
                }

                return result;
            }
            catch (Exception ex)
            {
                // The error is logged, and the returned message carries the exception text after a
                // "system error" prefix.
                LogHelper.Error("saveTableOrder err", ex, string.Empty, false);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// All checks run under the shared Lock and return at the first failure. A new, non-joined
        /// order is rejected when its table config exists with appointmentStatus other than "3"; a
        /// missing config passes. For non-offset bills, a stored bill with status "10" (settled) is
        /// rejected, then the table locks and the sale-time stamp are checked.
        /// </summary>
        public static ServiceResult CheckOrderWithLock(BillEntity billInfo, BillEntity oldbillInfo)
        {
            ServiceResult result = new ServiceResult();
            lock (Lock)
            {
                if (billInfo.isneworder == "1" && string.IsNullOrEmpty(billInfo.joincode))
                {
                    RestaurantTableConfigEntity tableConfig = new RestaurantTableConfigManager().GetTableConfigInfo(billInfo.tableno);
                    if (tableConfig != null && tableConfig.appointmentStatus != "3")
                    {
                        result.ErrorMessge = "当前桌台已被开台，请注意开台信息";
                        result.IsSuccess = false;
                        return result;
                    }
                }

                LockTableOrderManager lockTableOrderManager = new LockTableOrderManager();
                var user = LoginUserManager.Instance.UserEntity;
                var billDao = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                var tableConfigManager = new RestaurantTableConfigManager();

                //清除桌台加锁数据,重新进行加锁
                lockTableOrderManager.DeleteExpireData();

                //原来订单为为反结算取消单时候可以重新进去
                if (billInfo.salebilloffsetflag != "1")
                {
                    //如果订单是已结算状态，则不需要进行后面的操作
                    if (oldbillInfo != null)
                    {
                        // Status "10" on the stored bill means it was already settled, so no
                        // further save is accepted.
                        if (oldbillInfo.orderstatus == "10")
                        {
                            result.ErrorMessge = "当前桌台已结算完成";
                            result.IsSuccess = false;
                            return result;
                        }
                    }

                    if (!string.IsNullOrEmpty(billInfo.tableno))
                    {
                        var tableList = billInfo.tableno.Split(',').ToList();

                        // Each listed table is checked; the order is rejected when a lock on it
                        // names a device other than the bill's. Locks without a device id, or
                        // bills without a device code, pass this check.
                        foreach (string tableNo in tableList)
                        {
                            var lockTable = lockTableOrderManager.GetEntityData(tableNo);
                            if (lockTable != null && !string.IsNullOrEmpty(lockTable.deviceid) && !string.IsNullOrEmpty(billInfo.deviceuniquecode))
                            {
                                if (lockTable.deviceid != billInfo.deviceuniquecode)
                                {
                                    result.errorCode = "dynamic.anomaly";
                                    result.ErrorMessge = "当前订单正在其他设备结算！";
                                    result.IsSuccess = false;
                                    return result;
                                }
                            }
                        }

                        // skipchecktime "1" bypasses the stamp comparison. The comparison is also
                        // skipped when the bill has no checksaletime or no stored copy exists. A
                        // mismatch means the stored bill was saved by someone else since this
                        // client read it.
                        if (string.IsNullOrEmpty(billInfo.skipchecktime) || billInfo.skipchecktime != "1")
                        {
                            if (!string.IsNullOrEmpty(billInfo.checksaletime))
                            {
                                if (oldbillInfo != null)
                                {
                                    if (billInfo.checksaletime != oldbillInfo.checksaletime)
                                    {
                                        result.errorCode = "the.current.order.has.been.processed.on.another.device";
                                        result.ErrorMessge = "当前订单已在其他设备操作-" + GetLockUserName(oldbillInfo);
                                        result.IsSuccess = false;
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                }

                result.IsSuccess = true;
                return result;
            }
        }

        /// <summary>
        /// Builds the label naming who last handled the order, used in conflict messages and push
        /// extras. username falls back to cashierusername, and null parts concatenate as empty
        /// text.
        /// </summary>
        public static string GetLockUserName(BillEntity billInfo)
        {
            var buyername = billInfo.buyername;
            var cashiername = billInfo.cashiername;
            var username = billInfo.username ?? billInfo.cashierusername;
            var billsource = billInfo.billsource;
            
            // billsource "11" is scan-to-order and shows the buyer name; "4" is the mobile client;
            // any other source is labelled as POS.
            if ("11".Equals(billsource))
            {
                // 扫码点单
                return "扫码点单 微信用户 " + buyername;
            }

            if ("4".Equals(billsource))
            {
                // 移动端点单
                return "移动端 " + username + " " + cashiername;
            }
            
            return "POS端 " + username + " " + cashiername;
        }
        
        /// <summary>
        /// Delete and save run in one lock section, so another locked save or check cannot run
        /// between removing the old rows for the ticket code and writing the new bill.
        /// </summary>
        public static void SaveTableOrderWithLock(BillEntity bill)
        {
            lock (Lock)
            {
                var billDao = new BillEntityManager(LoginUserManager.Instance.UserEntity);

                // 删除旧的订单
                billDao.DeleteBillsForTable(bill.ticketcode);

                new SaveOneSaleBillService().SaveSaleBill(Newtonsoft.Json.JsonConvert.SerializeObject(bill));
            }
        }

        /// <summary>
        /// The result is branchcode + billsource + devicecode + a 12-digit yyMMddHHmmss stamp + "0"
        /// + the sequence from OrderNoService. The sequence is left-padded to three digits, so 7
        /// becomes "007", while 1234 stays "1234" because PadLeft never truncates.
        /// </summary>
        public static string GetOrderNo(BillEntity billInfo)
        {
            var userinfo = LoginUserManager.Instance.UserEntity;
            const string zero = "0";

            var order = userinfo.branchcode + billInfo.billsource + billInfo.devicecode + DateTime.Now.ToString("yyMMddHHmmss") + zero;

            var orderNo = OrderNoService.GetOrderNo();

            return order + orderNo.ToString().PadLeft(3, '0');
        }

        /// <summary>
        /// One lock object is shared by every instance and by both static lock methods, so the
        /// checks and saves of all table orders are serialized against each other.
        /// </summary>
        private static readonly Object Lock = new Object();
    }
}
