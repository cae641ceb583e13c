/*
 * On the main POS only, this pushes table orders recorded offline to the online service. It
 * collects the unsynced offline orders, finds their open tables, and for each table uploads the
 * bill, its pause history, its cart entries and its operation records. One synced flag gathers
 * every upload result. A failed upload is logged or counted, and the remaining uploads still run.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {
        public static void SyncLocalData()
        {
            // Every other terminal returns here without reading or changing anything.
            if (!FendaTec.Common.RuntimeContext.Instance.IsMainPos)
            {
                return;
            }
            var offlineTableOrderManager = new OfflineTableOrderManager();
            var orderList = offlineTableOrderManager.GetUnsyncOfflineTableOrderList();
            if (orderList == null || orderList.Count == 0)
            {
                return;
            }
            var ticketCodes = orderList.Select(t => t.ticketcode).ToList();
            // The offline ticket codes only select the open table configs. From here on, bills,
            // carts and records are looked up by each table's tableTicketcode.
            var tableConfigEntityList = new RestaurantTableConfigManager().GetOpenTableList(ticketCodes);
            var tableTicketcodes = tableConfigEntityList.Select(t => t.tableTicketcode).ToList();
            var listBill = new BillEntityManager().GetFullBillListByTicketCode(tableTicketcodes);
            var commissionEntityManager = new CommissionEntityManager();
            bool synced = true;
            foreach (var bill in listBill)
            {
                // The config is matched by table number. When no config matches, orderPrice is set
                // to null and the bill is still uploaded.
                var tableConfigEntity = tableConfigEntityList.FirstOrDefault(t => t.tableno == bill.tableno);
                bill.orderPrice = tableConfigEntity?.orderPrice;
                // A failed save marks the run as unsynced, but this bill's pause history is still
                // uploaded below.
                var serviceResult = SaveTableOrder(bill, null);
                if (!serviceResult.IsSuccess)
                {
                    synced = false;
                    LogHelper.Info($"SyncLocalData.SaveTableOrder: {serviceResult.ErrorMessge}");
                }
                // Pauses are sorted by createtime, so ordernum follows creation order and the
                // summary's createtime comes from the earliest pause.
                var pausesTimeList = new Dao.Restaurant.TableBillPausesTimeManager().GetDataList(bill.ticketcode).OrderBy(t => t.createtime).ToList();
                var suspendMainPosRequest = new SaveSuspendMainPosRequest()
                {
                    ticketcode = bill.ticketcode,
                    pauseslist = new List<PausesModel>(),
                    pausesdetaillist = new List<PausesDetailModel>()
                };

                // lastpausesnum and pausescount both hold the row count, and status is "1" if any
                // row has status "1". For example, three rows with one status "1" give "3", "3"
                // and "1". With no rows they give "0", "0", "0" and a null createtime.
                var pausesModel = new PausesModel()
                {
                    shopcode = bill.shopcode,
                    branchcode = bill.branchcode,
                    ticketcode = bill.ticketcode,
                    lastpausesnum = pausesTimeList.Count.ToString(),
                    status = pausesTimeList.Count(t => t.status == "1") > 0 ? "1" : "0",
                    pausescount = pausesTimeList.Count.ToString(),
                    createtime = pausesTimeList.FirstOrDefault()?.createtime,
                    pausestimes = "",
                };

                // The sequence number starts at 1 and goes up once per pause row.
                var ordernum = 1;
                var allpausestimes = 0;//总时长 
                foreach (var pausesTime in pausesTimeList)
                {
                    var pausesDetailModel = new PausesDetailModel()
                    {
                        shopcode = bill.shopcode,
                        branchcode = bill.branchcode,
                        ticketcode = bill.ticketcode,
                        pausestime = pausesTime.pausestime,
                        starttime = pausesTime.starttime,
                        sstarttime = pausesTime.starttime,
                        eendtime = pausesTime.eendtime,
                        esendtime = pausesTime.eendtime,
                        endtime = pausesTime.endtime,
                        sendtime = pausesTime.endtime,
                        ordernum = ordernum.ToString(),
                        orderterminal = pausesTime.orderterminal,
                        endorderterminal = "",
                        createtime = pausesTime.createtime,
                        updatetime = pausesTime.updatetime,
                    };

                    // Start times are always turned into timestamp strings. End times are
                    // converted only when present, and each s-prefixed field copies its converted
                    // partner.
                    pausesDetailModel.starttime = StringHelper.ToTimestamp(pausesDetailModel.starttime).ToString();
                    pausesDetailModel.sstarttime = StringHelper.ToTimestamp(pausesDetailModel.sstarttime).ToString();
                    if (!string.IsNullOrEmpty(pausesDetailModel.eendtime))
                    {
                        pausesDetailModel.eendtime = StringHelper.ToTimestamp(pausesDetailModel.eendtime).ToString();
                        pausesDetailModel.esendtime = pausesDetailModel.eendtime;
                    }
                    if (!string.IsNullOrEmpty(pausesDetailModel.endtime))
                    {
                        pausesDetailModel.endtime = StringHelper.ToTimestamp(pausesDetailModel.endtime).ToString();
                        pausesDetailModel.sendtime = pausesDetailModel.endtime;
                    }
                    suspendMainPosRequest.pausesdetaillist.Add(pausesDetailModel);

                    // The total uses the raw time strings from the stored row, not the converted
                    // ones. A pause with no endtime adds nothing. For example, a 10:00 to 10:05
                    // pause adds 300 seconds.
                    if (!string.IsNullOrEmpty(pausesTime.starttime) && !string.IsNullOrEmpty(pausesTime.endtime))
                    {
                        allpausestimes += RestaurantUtils.TimeDifferenceFroSeconds(pausesTime.starttime, pausesTime.endtime);
                    }
                    ordernum += 1;
                }

                // The summed seconds are sent as minutes.
                pausesModel.pausestimes = RestaurantUtils.ConvertSecondsToMinutes(allpausestimes).ToString();
                suspendMainPosRequest.pauseslist.Add(pausesModel);
                // This waits synchronously on the request. The reply is read as a dynamic object
                // and treated as a success only when its success field is "1".
                var res = (dynamic)JsonConvert.DeserializeObject(new EvderiaManager().SaveSuspendMainPos(JsonConvert.SerializeObject(suspendMainPosRequest)).Result);
                if (!"1".Equals(res.success.ToString()))
                {
                    synced = false;
                    LogHelper.Error($"PausesTime 异常： {res.errorMsg.ToString()} ", "【PausesTime】");
                }
            }

            // Each cart row is serialized and read back as a request object, which copies its
            // fields by their JSON names.
            var listcar = new RestaurantShopCarManager().GetShopCarList(tableTicketcodes);
            foreach (var car in listcar)
            {
                var model = JsonConvert.SerializeObject(car);
                // The &= records a failure without stopping the loop, so the rest of the carts are
                // still sent.
                synced &= SaveShopCar(JsonConvert.DeserializeObject<SaveShopCartRequest>(model));
            }

            var listrec = new TableOperationRecordsManager().GetOperationRecordsList(tableTicketcodes);
            foreach (var record in listrec)
            {
                var model = JsonConvert.SerializeObject(record);
                // Operation records are converted and accumulated the same way as the carts.
                synced &= SaveOperationRecords(JsonConvert.DeserializeObject<Request.TableOperationRecordsRequest>(model));
            }

            // The orders fetched at the start are marked synced only when every upload above
            // succeeded; otherwise all of them are sent again with the next sync.
            if (!synced)
            {
                return;
            }
            orderList.ForEach(i =>
            {
                // Every order fetched at the start is flagged, including any that had no matching
                // open table or bill.
                i.issync = "1";
                i.updatetime = DateTime.Now;
            });
            // All flagged orders are written back in a single update call.
            offlineTableOrderManager.UpdateEntity(orderList);
        }
    }
}
