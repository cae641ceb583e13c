/*
 * Pulls restaurant table data from the online service and mirrors it into the local store. This
 * covers table configs, join groups and advance tables, and, for tables holding a ticket, their
 * bills, line items, payments, discounts, carts, operation records and pause records. Func runs
 * the full sync in a fixed order: local data is pushed, the server list is read, tables whose
 * local bill has status "10" or "20" get their main-order status updated (with a refetch), advance
 * tables are synced, then table info, then local tables missing from the server are deleted. The
 * message handlers run only on the main POS and read table or ticket codes from the message's
 * extras. Every server reply is parsed dynamically and counts as successful only when its success
 * field reads "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.BasicCommodityData.Restaurant
{
    /// <summary>
    /// Holds no fields; every manager and service client is created fresh inside each method, so no
    /// state carries over between calls.
    /// </summary>
    public class LoadingRestaurantTableConfig : ServiceSupplyLogic
    {
        /// <summary>
        /// Full table sync. Any exception from the steps below is caught and logged by the outer
        /// handler, so whatever was written before the failure stays in place.
        /// </summary>
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                // Runs only for product code "7" or "8"; any other product returns quietly,
                // without the success log.
                if (Bizlogic.AppContext.Instance.Productcode != "7" && Bizlogic.AppContext.Instance.Productcode != "8")
                    return;
                // Also requires cashier mode 1. Both gates are checked before any network call.
                if (RuntimeContext.Instance.PosCashierMode != 1)
                    return;
                // Runs before the server table list is requested, so that list is read only after
                // the local data has been synced.
                SyncOnlineService.SyncLocalData();

                EvderiaManager manager = new EvderiaManager();
                // .Result blocks until the request completes; the reply text is parsed into a
                // dynamic JSON object.
                dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(manager.GetRestaurantTableConfigList().Result);
                // A non-"1" success only logs. Execution continues to the data check, so a failure
                // reply that still carries data is processed as usual.
                if (!"1".Equals(result.success.ToString()))
                {
                    LogHelper.Error($"LoadingRestaurantTableConfig异常： {result.errorMsg} ","【查询茶桌列表】");
                }
                // Nothing is deleted or saved locally unless the reply carries a data object.
                if (result != null && result.data != null)
                {
                    RestaurantTableConfigManager tableConfigManager = new RestaurantTableConfigManager();
                    // Snapshot of the local tables, taken before any writes. It is used both to
                    // look up appointment status and, later, to find local tables the server no
                    // longer returns.
                    var serverList = tableConfigManager.GetTableList();
                    // data.list is turned back into text and deserialized into typed table
                    // entities.
                    List<RestaurantTableConfigEntity> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RestaurantTableConfigEntity>>(result.data.list.ToString());
                    BillEntityManager billmgr = new BillEntityManager(Manager.LoginUserManager.Instance.UserEntity);
                    bool refreshData = false;
                    // For each table the server shows with a ticket code, the local bill is looked
                    // up. When that bill's status is "10" or "20", the table's main-order status
                    // is updated through SyncOnlineService and the list is marked for refetch.
                    foreach (var table in list)
                    {
                        if (!string.IsNullOrEmpty(table.tableTicketcode))
                        {
                            var bi = billmgr.GetBillInfoByTicketCode(table.tableTicketcode);
                            if (bi!=null)
                            {
                                if (bi.orderstatus == "10" || bi.orderstatus == "20")
                                {
                                    refreshData = true;
                                    //删掉锁台
                                    var configItem = serverList.FirstOrDefault(t => t.tableno == table.tableno);
                                    // The third argument is "1" when the local copy of the table
                                    // has appointmentStatus "3", otherwise "0". A table absent
                                    // locally gives null and so "0". Example: local
                                    // appointmentStatus "3" sends "1"; "2" sends "0".
                                    SyncOnlineService.UpdateMianOrderStatus(table.tableTicketcode, table.tableno, configItem?.appointmentStatus == "3" ? "1" : "0");
                                }
                            }
                        }
                    }
                    // Refetches so the list saved below reflects the server after those updates.
                    // If the refetch has no data, the first list is kept.
                    if (refreshData)
                    {
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject(manager.GetRestaurantTableConfigList().Result);
                        if (!"1".Equals(result.success.ToString()))
                        {
                            LogHelper.Error($"LoadingRestaurantTableConfig异常： {result.errorMsg} ", "【查询茶桌列表】");
                        }
                        if (result != null && result.data != null)
                        {
                            list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RestaurantTableConfigEntity>>(result.data.list.ToString());
                        }
                    }
                    // Advance tables are synced before table info. SyncLineTableInfo then saves
                    // the list and recovers bill data for tables holding tickets.
                    SyncLineAdvanceTableInfo();
                    // The list is saved inside this call when non-empty, and saved again by
                    // SaveOrUpdate below.
                    SyncLineTableInfo(list);
                    //查询到服务端最新数据.保存到本地。
                    List<string> currTables = list.Select(t => t.tableno).ToList();
                    //找出服务端未包含，但本地有的数据，就是需要删掉的数据。
                    List<string> deleteTables = serverList.Select(t => t.tableno).ToList().Except(currTables).ToList();
                    if (deleteTables.Count>0)
                    { 
                        tableConfigManager.DelTableList(deleteTables);
                    }
                    // Runs after the deletion, so the local store ends with exactly the server's
                    // table numbers.
                    tableConfigManager.SaveOrUpdate(list);
                }
                // Logged even when the reply had no data; only an exception skips it.
                LogHelper.Info("查询茶桌列表成功");
            }
            catch (Exception ex)
            {
                LogHelper.Error("查询茶桌列表异常",ex);
            }
        }

        /// <summary>
        /// 同步桌台信息
        /// </summary>
        /// <param name="tableList"></param>
        public static void SyncLineTableInfo(List<RestaurantTableConfigEntity> tableList)
        {
            // Restores table state from a server list. It saves the configs and join groups, then
            // fetches all bill data for the tables holding tickets in one request and writes it
            // locally. Errors are logged and not rethrown.
            try
            {
                // An empty list skips saving but still reaches the ticket query, which then finds
                // no codes and does nothing.
                if (tableList.Count > 0)
                {
                    RestaurantTableConfigManager manager = new RestaurantTableConfigManager();
                    manager.SaveOrUpdate(tableList);
                    //处理拼台数据
                    List<RestaurantTableConfigEntity> configList = tableList.Where(t => !string.IsNullOrEmpty(t.joincode) && !string.IsNullOrEmpty(t.joinno)).ToList();
                    if (configList != null)
                    {
                        if (configList.Count > 0)
                        {
                            List<AdvanceJoinTableEntity> joinlist = new List<AdvanceJoinTableEntity>();
                            foreach (var item in configList)
                            {
                                // joinno is parsed as int with 0 as the fallback, so "2" gives 2
                                // and a non-number gives 0. joinstatus is always "1", and
                                // createtime comes from the table's diningTime.
                                joinlist.Add(new AdvanceJoinTableEntity()
                                {
                                    shopcode = item.shopcode,
                                    branchcode = item.branchcode,
                                    joincode = item.joincode,
                                    joinno = StringHelper.ToInt(item.joinno, 0),
                                    joinstatus = "1",
                                    createtime = item.diningTime,
                                });
                            }
                            // All join rows are added in one call.
                            new AdvanceJoinTableManager().Add(joinlist);
                        }
                    }
                }
                
                //查询使用中的桌台
                List<string> UsedBillCodes = tableList.Where(t => !string.IsNullOrEmpty(t.tableTicketcode)).Select(t => t.tableTicketcode).ToList();
                //查询单据信息。
                if (UsedBillCodes.Count > 0)
                {
                    UserEntity cuser = LoginUserManager.Instance.UserEntity;
                    // The body carries the user's access_code both as access_code and as
                    // mt_shop_id, plus the ticket codes of every table holding one.
                    var bt =
                       new { appcode = "stableposv5_h5-1", cuser.access_code, cuser.account_id, mt_shop_id = cuser.access_code, ticketcodes = UsedBillCodes };
                    // Blocks on .Result like the other service calls.
                    dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(new EvderiaManager().GetPosAllTableData(Newtonsoft.Json.JsonConvert.SerializeObject(bt)).Result);
                    if (!"1".Equals(result.success.ToString()))
                    {
                        LogHelper.Error($"PausesTime异常： {result.errorMsg} ", "【PausesTime】");
                    }
                    else
                    {
                        // data becomes one response holding flat lists of orders, details,
                        // payments, discounts, carts, operation records and pauses, each row
                        // tagged with its ticketcode.
                        var model = (GetPosAllTableDataResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(result.data.ToString(), typeof(GetPosAllTableDataResponse));
                        if (model.orderpaylist.Count > 0)
                        {
                            // Copies paycode and payname into paytypecode and paytypename, so the
                            // stored pay rows carry the server's code and name in those fields.
                            model.orderpaylist.ForEach(i =>
                            {
                                i.paytypecode = i.paycode;
                                i.paytypename = i.payname;
                            });
                        }
                        if (model.orderlist.Count > 0)
                        {
                            foreach (var bill in model.orderlist)
                            {
                                // For status "10" or "20", every table in the comma-separated
                                // tableno is set to "3" when RestaurantAutoCleanTable is "1",
                                // otherwise to "2". Example: "A1,A2" updates both A1 and A2.
                                if (bill.orderstatus == "10" || bill.orderstatus == "20")
                                {
                                    //判定单收银员为空的情况。
                                    if (string.IsNullOrEmpty(bill.changedutycode))
                                    {
                                        // A bill without a shift code takes the current shift code
                                        // from RuntimeContext.
                                        bill.changedutycode = RuntimeContext.Instance.ChangeDutyCode;
                                    }
                                    LogHelper.Info("同步线上数据，发现桌台已经完结，更新本地数据：ticketcode:" + bill.ticketcode + ",tableno:" + bill.tableno);
                                    string tableStatus = RuntimeContext.Instance.RestaurantAutoCleanTable == "1" ? "3" : "2";
                                    UpdateTableConfigByNoService.UpdateTableStatusFor2or3(bill.ticketcode, bill.tableno.Split(',').ToList(), tableStatus);
                                }

                                // Each bill gets only its own rows from the flat lists. A null
                                // list leaves the matching property null.
                                bill.commoditys = model.orderdetaillist?.Where(t => t.ticketcode == bill.ticketcode).ToList();
                                bill.paydetails = model.orderpaylist?.Where(t => t.ticketcode == bill.ticketcode).ToList();
                                bill.discountdetails = model.orderdiscountdetaillist?.Where(t => t.ticketcode == bill.ticketcode).ToList();
                                // Each bill is saved with its attached detail, pay and discount
                                // rows.
                                SaveTableOrderService.SaveTableOrderWithLock(bill);
                            }
                        }
                        // Cart rows are saved as returned, for all tickets at once.
                        if (model.orderdeviceshopcartlist.Count > 0)
                        {
                            RestaurantShopCarManager manager = new RestaurantShopCarManager();
                            manager.SaveOrUpdate(model.orderdeviceshopcartlist);
                        }
                        if (model.orderoperationrecordlist.Count > 0)
                        {
                            //处理操作记录
                            TableOperationRecordsManager recordsManager = new TableOperationRecordsManager();
                            // Local records for all the tickets, used to find by detailcode which
                            // server records are new.
                            List<TableOperationRecordsEntity> logRecords = recordsManager.GetOperationRecordsList(UsedBillCodes);
                            //1.补充本地缺少的线上操作记录。
                            var exceptRecords = model.orderoperationrecordlist.Select(t => t.detailcode).Except(logRecords.Select(t => t.detailcode)).ToList();
                            if (exceptRecords.Count > 0)
                            {
                                var insertRecordsData = model.orderoperationrecordlist.Where(t => exceptRecords.Contains(t.detailcode)).ToList();
                                new TableOperationRecordsManager().SaveOrUpdate(insertRecordsData);
                            }
                        }

                        if (model.orderpausesdetaillist.Count > 0)
                        {
                            //处理停台数据
                            TableBillPausesTimeManager manager = new TableBillPausesTimeManager();
                            // All local pause rows for these tickets are removed first. The server
                            // rows are then adjusted and re-added, so pause data is fully
                            // replaced.
                            manager.DelPausesTime(UsedBillCodes);
                            foreach (var pasuesinfo in model.orderpausesdetaillist)
                            {
                                // Each pause starts open, as status "1", with its starttime
                                // converted from a timestamp into date-time text.
                                pasuesinfo.status = "1";
                                pasuesinfo.starttime = StringHelper.TimestampToDateTimeStr(pasuesinfo.starttime);
                                pasuesinfo.eendtime = "";
                                pasuesinfo.pausestimes = "";
                                if (!string.IsNullOrEmpty(pasuesinfo.eendtime))
                                {
                                    pasuesinfo.eendtime = StringHelper.TimestampToDateTimeStr(pasuesinfo.eendtime);
                                }
                                if (!string.IsNullOrEmpty(pasuesinfo.pausestime))
                                {
                                    // With a pausestime in minutes, the planned end is the start
                                    // plus that many minutes. Example: start 12:00 and pausestime
                                    // 30 give eendtime 12:30.
                                    pasuesinfo.eendtime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(pasuesinfo.starttime).AddMinutes(StringHelper.ToInt(pasuesinfo.pausestime)));
                                }
                                if (!string.IsNullOrEmpty(pasuesinfo.eendtime))
                                {
                                    // If the planned end has already passed, the pause is closed
                                    // as "0", and pausestimes holds the minutes from start to the
                                    // planned end.
                                    if (StringHelper.ToDateTime(pasuesinfo.eendtime) <= DateTime.Now)
                                    {
                                        pasuesinfo.status = "0";
                                        pasuesinfo.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                                        pasuesinfo.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(pasuesinfo.starttime, pasuesinfo.eendtime).ToString();
                                    }
                                }
                                // An actual endtime from the server takes precedence. It is
                                // converted, the status becomes "0", and pausestimes is measured
                                // to that endtime.
                                if (!string.IsNullOrEmpty(pasuesinfo.endtime))
                                {
                                    pasuesinfo.endtime = StringHelper.TimestampToDateTimeStr(pasuesinfo.endtime);
                                    pasuesinfo.status = "0";
                                    pasuesinfo.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                                    pasuesinfo.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(pasuesinfo.starttime, pasuesinfo.endtime).ToString();
                                }
                                //查询票据信息
                                RestaurantTableConfigEntity tableinfo = new RestaurantTableConfigManager().GetTableDetailInfoByTicketcode(pasuesinfo.ticketcode);
                                // The table holding the ticket takes the pause status and the
                                // planned minutes.
                                tableinfo.pausestatus = pasuesinfo.status;
                                tableinfo.pausestime = pasuesinfo.pausestime;
                                new RestaurantTableConfigManager().UpdateEntity(tableinfo);
                            }
                            // The adjusted rows are inserted only after the loop has updated every
                            // table.
                            new TableBillPausesTimeManager().Add(model.orderpausesdetaillist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any single bill or pause row stops the rest of this sync and is
                // only logged.
                LogHelper.Error("桌台数据恢复异常",ex);
            }
        }



        /// <summary>
        /// 同步桌台数据
        /// </summary>
        /// <param name="msg"></param>
        public static   void SyncLineTableDetail(string msg)
        {
            // Only the main POS acts on this message; other terminals return at once.
            if (!RuntimeContext.Instance.IsMainPos)
                return;
            MessageEntity messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageEntity>(msg);
            var messageextras = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras);
            // tableno comes from the messageextras JSON. When extras are missing or lack a table
            // number, messageecontent is used instead.
            string tableno = messageextras?.tableno;
            if (string.IsNullOrEmpty(tableno))
            {
                //兼容出品
                tableno = messageEntity.messageecontent;
            }
            // A table with a lock entry is skipped, so server data does not overwrite a table that
            // the log treats as being in checkout.
            if (new LockTableOrderManager().GetEntityData(tableno) != null)
            {
                LogHelper.Info(tableno + "当前桌台已进入结账状态,不更新数据");
                return;
            }
            EvderiaManager manager = new EvderiaManager();
            //查询出桌台详情。
            dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(manager.GetMainTableDetail(tableno).Result);
            if (!"1".Equals(result.success.ToString()))
            {
                LogHelper.Error($"SyncLineTableDetail异常： {result.errorMsg} ", "【SyncLineTableDetail】");
            }
            else
            {
                // The single table is wrapped in a list and passed to SyncLineTableInfo, which
                // runs the same save and bill recovery for just that table. A null result passes
                // an empty list.
                var tableConfig = (RestaurantTableConfigEntity)Newtonsoft.Json.JsonConvert.DeserializeObject(result.data.ToString(), typeof(RestaurantTableConfigEntity));
                List<RestaurantTableConfigEntity> tableList = new List<RestaurantTableConfigEntity>();
                if (tableConfig != null)
                {
                    tableList.Add(tableConfig);
                }
                SyncLineTableInfo(tableList);
            }
        }

        public void SyncLineAdvanceTableInfo()
        {
            // Replaces the local advance tables with the server's list.
            EvderiaManager manager = new EvderiaManager();
            dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(manager.GetAdvanceTableList().Result);
            if (!"1".Equals(result.success.ToString()))
            {
                LogHelper.Error($"SyncLineAdvanceTableInfo异常： {result.errorMsg} ", "【SyncLineAdvanceTableInfo】");
            }
            else
            {
                var model = (List<AdvanceTableEntity>)Newtonsoft.Json.JsonConvert.DeserializeObject(result.data.list.ToString(), typeof(List<AdvanceTableEntity>));
                // DeleteAll runs only for a non-empty list, so an empty or missing server list
                // leaves the local advance tables untouched.
                if (model != null && model.Count > 0)
                {
                    new AdvanceTableManager().DeleteAll();
                    new AdvanceTableManager().SaveOrUpdate(model);
                }
            }
        }


        /// <summary>
        /// 拉取线上桌台详情数据，服务端请求。
        /// </summary>
        /// <param name="msg"></param>
        public static void GetLineTableCompleteInfo(string msg)
        {
            // Main POS only, like the other message handlers.
            if (!RuntimeContext.Instance.IsMainPos)
                return;
            MessageEntity messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageEntity>(msg);
            var messageextras = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras);
            // ticketcode is null when the extras are missing and is then passed on as is.
            string ticketcode = messageextras?.ticketcode;
            string tableno = messageextras?.tableno;
            if (string.IsNullOrEmpty(tableno))
            {
                //兼容出品
                tableno = messageEntity.messageecontent;
            }
            // The table detail is updated first, then the ticket's full bill data is fetched.
            // Unlike SyncLineTableDetail, no lock check is made here.
            SyncLineCompleteTableInfo(tableno);
            GetBillOrderInfo(ticketcode);
        }

        /// <summary>
        /// 同步桌台详情数据。
        /// </summary>
        /// <param name="tableno"></param>
        private static void SyncLineCompleteTableInfo(string tableno)
        {
            // Updates only the single table entity; bills and join groups are not touched.
            EvderiaManager manager = new EvderiaManager();
            //查询出桌台详情。
            dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(manager.GetMainTableDetail(tableno).Result);
            if (!"1".Equals(result.success.ToString()))
            {
                LogHelper.Error($"SyncLineTableDetail异常： {result.errorMsg} ", "【SyncLineTableDetail】");
            }
            else
            {
                var tableConfig = (RestaurantTableConfigEntity)Newtonsoft.Json.JsonConvert.DeserializeObject(result.data.ToString(), typeof(RestaurantTableConfigEntity));
                if (tableConfig != null)
                {
                    RestaurantTableConfigManager  mgr = new RestaurantTableConfigManager();
                    mgr.UpdateEntity(tableConfig);
                }
            }
        }

        /// <summary>
        /// GetBillOrderInfo
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <param name="isSaveOperationRecord"></param>
        public static void GetBillOrderInfo(string ticketcode, Boolean isSaveOperationRecord = true)
        {
            // The single code is wrapped in a list so the same bulk endpoint used for all tables
            // serves one ticket.
            List<string> ticketCodes = new List<string>() { ticketcode };
            UserEntity cuser = LoginUserManager.Instance.UserEntity;
            var bt =
               new { appcode = "stableposv5_h5-1", cuser.access_code, cuser.account_id, mt_shop_id = cuser.access_code, ticketcodes = ticketCodes };
            dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(new EvderiaManager().GetPosAllTableData(Newtonsoft.Json.JsonConvert.SerializeObject(bt)).Result);
            if (!"1".Equals(result.success.ToString()))
            {
                LogHelper.Error($"GetPosAllTableData异常： {result.errorMsg} ", "【GetPosAllTableData】");
            }
            else
            {
                var model = (GetPosAllTableDataResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(result.data.ToString(), typeof(GetPosAllTableDataResponse));
                BillEntity bill = null;
                if (model.orderlist.Count >0)
                {
                    // Only the first returned order is used, and the current shift code always
                    // replaces the server's value.
                    bill = model.orderlist[0];
                    bill.changedutycode = RuntimeContext.Instance.ChangeDutyCode;
                    if (bill != null)
                    {
                        if (bill.orderstatus == "10" || bill.orderstatus == "20")
                        {
                            // Bills with status "10" or "20" get ticketstatue "cached".
                            bill.ticketstatue = "cached";
                        }
                    }
                    // allnum counts the detail rows in the reply.
                    bill.allnum = model.orderdetaillist.Count.ToString();
                    //计数时间。台
                    bill.insertTime = DateUtils.ConvertDataTimeToLong(StringHelper.ToDateTime(bill.orderStartTime));

                    //外卖自动收款。
                    if (bill.billsource == "4")
                    {
                        // Paid rows with paycode "60000" are summed. Any excess over paytotal
                        // becomes changemoney. Example: 100 paid against a paytotal of 85 gives
                        // changemoney 15.
                        if (model.orderpaylist.Count>0)
                        {
                            decimal desksendamount = model.orderpaylist.Where(t => t.ispay == "1" && t.paycode == "60000").Sum(t => StringHelper.ToDecimal(t.payamount));
                            //系统注入找零金额。
                            if (desksendamount> StringHelper.ToDecimal(bill.paytotal))
                            {
                                bill.changemoney = (desksendamount - StringHelper.ToDecimal(bill.paytotal)).ToString();
                            }
                        }
                        // An empty or zero collection is set to paytotal, and an empty
                        // discountamount becomes "0.00".
                        if (string.IsNullOrEmpty(bill.collection) || StringHelper.ToDecimal(bill.collection)== decimal.Zero)
                        { 
                            bill.collection = bill.paytotal;
                        }
                        if (string.IsNullOrEmpty(bill.discountamount))
                        { 
                            bill.discountamount = "0.00"; 
                        }
                    }
                    // Saved before the detail rows below.
                    new BillEntityManager().SaveOrUpdateBillEntity(bill);
                }

                if (model.orderdetaillist.Count>0)
                {
                    model.orderdetaillist.ForEach(i =>
                    {
                        try
                        {
                            // uid joins ticketcode and detailcode with an underscore, so T1 and 3
                            // give "T1_3". A failure on one row is logged and the other rows
                            // continue.
                            i.uid = i.ticketcode + "_" + i.detailcode;
                            i.barcode = i.barcodes;

                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error("保存销售单据接口：SyncLineTableInfo err:" + Newtonsoft.Json.JsonConvert.SerializeObject(i), ex);
                        }
                    });

                    // All detail rows are inserted in one call.
                    new BillCommodityEntityManager().InsertBillCommodityList(model.orderdetaillist);
                }
                if (model.orderpaylist.Count>0)
                {
                    model.orderpaylist.ForEach(i =>
                    {
                        i.paytypecode = i.paycode;
                        i.paytypename = i.payname;
                    });
                    new PayDetailEntityManager().SaveOrUpdatePayDetail(model.orderpaylist);
                }
                //处理订单优惠明细
                if (model.orderdiscountdetaillist.Count > 0)
                {
                    DisCountDetailEntityManager disCountDetailEntityManager = new DisCountDetailEntityManager();
                    // Local discounts for the ticket are deleted before saving, so the server's
                    // set replaces them.
                    disCountDetailEntityManager.DeleteDisCountByTicketCode(ticketcode);
                    // 订单优惠明细保存
                    disCountDetailEntityManager.SaveOrUpdateDisCountDetail(model.orderdiscountdetaillist);
                }

                if (isSaveOperationRecord)
                {
                    if (model.orderoperationrecordlist.Count>0)
                    {
                        //处理操作记录
                        TableOperationRecordsManager recordsManager = new TableOperationRecordsManager();
                        // Operation records for the ticket are replaced wholesale, unlike the full
                        // sync, which only inserts missing ones. Callers can skip this step by
                        // passing isSaveOperationRecord as false.
                        recordsManager.DeleteOperationRecords(ticketcode);
                        recordsManager.Add(model.orderoperationrecordlist);
                    }
                }

                if (model.orderpausesdetaillist.Count>0)
                {
                    //处理停台数据
                    TableBillPausesTimeManager manager = new TableBillPausesTimeManager();
                    // Same pause rebuild as in SyncLineTableInfo, except that a ticket with no
                    // matching local table is skipped here.
                    manager.DelPausesTime(ticketCodes);
                    foreach (var pasuesinfo in model.orderpausesdetaillist)
                    {
                        pasuesinfo.status = "1";
                        pasuesinfo.starttime = StringHelper.TimestampToDateTimeStr(pasuesinfo.starttime);
                        pasuesinfo.eendtime = "";
                        pasuesinfo.pausestimes = "";
                        if (!string.IsNullOrEmpty(pasuesinfo.eendtime))
                        {
                            pasuesinfo.eendtime = StringHelper.TimestampToDateTimeStr(pasuesinfo.eendtime);
                        }
                        if (!string.IsNullOrEmpty(pasuesinfo.pausestime))
                        {
                            pasuesinfo.eendtime = StringHelper.ToDateTimeStr(StringHelper.ToDateTime(pasuesinfo.starttime).AddMinutes(StringHelper.ToInt(pasuesinfo.pausestime)));
                        }
                        if (!string.IsNullOrEmpty(pasuesinfo.eendtime))
                        {
                            if (StringHelper.ToDateTime(pasuesinfo.eendtime) <= DateTime.Now)
                            {
                                pasuesinfo.status = "0";
                                pasuesinfo.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                                pasuesinfo.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(pasuesinfo.starttime, pasuesinfo.eendtime).ToString();
                            }
                        }
                        if (!string.IsNullOrEmpty(pasuesinfo.endtime))
                        {
                            pasuesinfo.endtime = StringHelper.TimestampToDateTimeStr(pasuesinfo.endtime);
                            pasuesinfo.status = "0";
                            pasuesinfo.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                            pasuesinfo.pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(pasuesinfo.starttime, pasuesinfo.endtime).ToString();
                        }
                        //查询票据信息
                        RestaurantTableConfigEntity tableinfo = new RestaurantTableConfigManager().GetTableDetailInfoByTicketcode(pasuesinfo.ticketcode);
                        if (tableinfo!=null)
                        {
                            tableinfo.pausestatus = pasuesinfo.status;
                            tableinfo.pausestime = pasuesinfo.pausestime;
                            new RestaurantTableConfigManager().UpdateEntity(tableinfo);
                        }
                    }
                    new TableBillPausesTimeManager().Add(model.orderpausesdetaillist); 
                }
                if (bill != null)
                {
                    //结账完成后，解除锁台并清理购物车。
                    if (bill.orderstatus == "10" || bill.orderstatus == "20")
                    {
                        // For status "10" or "20", the lock rows for every table in the
                        // comma-separated tableno under the bill's device code are deleted. The
                        // ticket's cart is then cleared and CheckLocalBill runs.
                        new LockTableOrderManager().Delete(bill.tableno.Split(',').ToList(), bill.deviceuniquecode);
                        new RestaurantShopCarManager().DeleteShopCar(ticketcode);
                        new Bizlogic.NativeMethod().CheckLocalBill();
                    }
                }
            }
        }

        /// <summary>
        /// 同步桌台停台数据
        /// </summary>
        /// <param name="msg"></param>
        public static void GetTablePausesTimeInfo(string msg)
        {
            // Main POS only.
            if (!RuntimeContext.Instance.IsMainPos)
                return;
            MessageEntity messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageEntity>(msg);
            //获取相关数据。
            var messageextras = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras);
            string ticketcode = messageextras?.ticketcode;
            // Although only ticketcode is read, the full bill refresh runs, including operation
            // records and pause data.
            GetBillOrderInfo(ticketcode);
        }
    }
}
