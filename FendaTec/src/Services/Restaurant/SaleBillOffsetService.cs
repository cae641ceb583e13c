/*
 * Reverses a settled restaurant sale bill and reissues it under a new ticket code. The bill is
 * loaded by its old ticket code. For the 结错桌台 reason, its original table must be free. A remote
 * offset call follows, plus a second POSMS call for every other reason. After that, the old order
 * is marked "20" and the same bill object is re-keyed, flagged and saved as the new sale. Pause
 * records and one operation record are copied to the new code, and for 结错桌台 the bill goes back
 * onto its table, which is occupied again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{

    [ServiceMapper(Mapper = "saleBillOffset")]
    public class SaleBillOffsetService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("saleBillOffset", obj.ToString());
            var result = new ServiceResult();
            try
            {
                var user = LoginUserManager.Instance.UserEntity;

                var request = JsonConvert.DeserializeObject<SaleBillOffsetRequest>(obj.ToString());
                var billMan = new FendaTec.Dao.BillEntityManager(LoginUserManager.Instance.UserEntity);

                // If no bill matches, a later bill member access throws and the catch below
                // reports it as a system error.
                BillEntity bill = billMan.GetBillByTicketCode(request.ticketcode);
                RestaurantTableConfigEntity tableConfig = null;
                if ("结错桌台" == request.offsetreason)
                {

                    tableConfig = new RestaurantTableConfigManager().GetTableConfigInfo(bill.tableno);
                    // Only appointmentStatus "3" passes; the message tells the user the original
                    // table must be free first.
                    if (!"3".Equals(tableConfig.appointmentStatus))
                    {
                        result.IsSuccess = false;
                        result.ErrorMessge = "订单原桌台" + bill.tableno + "不是空闲状态,请确保上述桌台空闲后再操作";
                        return result;
                    }
                }
                // The shop code always comes from the logged-in user, replacing whatever the
                // client sent.
                request.shopcode = user.shopcode;
                var evderiaResult = new EvderiaManager().SaleBillOffset(request);
                dynamic evderiaResultObj = JsonConvert.DeserializeObject(evderiaResult.Result);

                // Success is compared as text, so both a numeric 1 and the string "1" pass.
                if (!"1".Equals(evderiaResultObj.success.ToString()))
                {
                    LogHelper.Error(string.Format("SaleBillOffset异常： {0} ", evderiaResultObj.errorMsg.ToString()), "【SaleBillOffset】");

                    result.IsSuccess = false;
                    result.ErrorMessge = evderiaResultObj.errorMsg.ToString();
                    return result;
                }

                if ("结错桌台" != request.offsetreason)
                {

                    // This second call happens only after the first offset succeeded; if it fails,
                    // the method returns an error but does not undo the first call.
                    var evderiaPosmsResult = new EvderiaManager().SaleBillOffsetPosms(request);
                    dynamic evderiaPosmsResultObj = JsonConvert.DeserializeObject(evderiaPosmsResult.Result);
                    if (!"1".Equals(evderiaPosmsResultObj.success.ToString()))
                    {
                        LogHelper.Error(string.Format("SaleBillOffsetPosms异常： {0} ", evderiaPosmsResultObj.errorMsg.ToString()), "【SaleBillOffsetPosms】");

                        result.IsSuccess = false;
                        result.ErrorMessge = evderiaPosmsResultObj.errorMsg.ToString();
                        return result;
                    }
                }

                // The original order's status changes only once the remote calls have succeeded.
                billMan.UpdateOrderStatus(request.ticketcode, "20");


                var TableBillPausesTimeManager = new FendaTec.Dao.Restaurant.TableBillPausesTimeManager();
                var TableOperationRecordsManager = new FendaTec.Dao.Restaurant.TableOperationRecordsManager();

                //保存反结账的账单，并生成新的销售单

                bill.offsetticketcode = request.ticketcode;//保存原单据号
                // From here on the loaded bill object is turned into the new bill;
                // offsetticketcode keeps the link back to the old one.
                bill.ticketcode = request.newticketcode;//订单号改为新的值 
                bill.offsetreason = request.offsetreason;//保存反结账原因
                bill.orderstatus = "15";
                bill.salebilloffsetflag = "1";

                // Child rows are re-keyed so the saved lines belong to the new ticket code.
                bill.commoditys.ForEach(i => i.ticketcode = request.newticketcode);//改为新的订单号 
                bill.paydetails.ForEach(i => i.ticketcode = request.newticketcode);//改为新的订单号 
                bill.discountdetails.ForEach(i => i.ticketcode = request.newticketcode);//改为新的订单号 

                result.IsSuccess = true;


                if ("结错桌台" == request.offsetreason)
                {
                    // Payments are cleared before the bill goes back on the table, and they stay
                    // cleared in the bill saved below.
                    bill.paydetails = new List<PayDetailEntity>();
                    var billInfo = RestaurantUtils.StringToBase64(JsonConvert.SerializeObject(bill));
                    var tableSaveOrderRequest = new SaveTableOrderRequest() { ticketcode = bill.ticketcode, tableno = bill.tableno, billInfo = billInfo };

                    // result is replaced by the table-save outcome. On failure the bill is still
                    // saved and that failed result returns, with Data set to the bill's
                    // checksaletime.
                    result = new SaveTableOrderService().Fun(JsonConvert.SerializeObject(tableSaveOrderRequest));
                    if (!result.IsSuccess)
                    {
                        new FendaTec.Services.Bill.SaveOneSaleBillService().SaveSaleBill(JsonConvert.SerializeObject(bill));
                        result.Data = bill.checksaletime;
                        return result;
                    }
                    // On success the table save returns a check time in Data, and it is written
                    // onto the bill before saving.
                    bill.checksaletime = result.Data.ToString();
                }

                new FendaTec.Services.Bill.SaveOneSaleBillService().SaveSaleBill(JsonConvert.SerializeObject(bill));

                //复制停台历史记录，并改为新的单据号
                var pauseRecordsList = TableBillPausesTimeManager.GetDataList(request.ticketcode);
                // Copies are added under the new code; the rows under the old code are left in
                // place.
                pauseRecordsList.ForEach(i => i.ticketcode = request.newticketcode);
                TableBillPausesTimeManager.Add(pauseRecordsList);

                // Only the first operation record of type "6" for the old ticket is carried over.
                var tableOperationRecords = TableOperationRecordsManager.GetOperationRecordsList(bill.shopcode, bill.branchcode, request.ticketcode)
                                             .Where(t => t.operatetype == "6").FirstOrDefault();
                if (tableOperationRecords != null)
                {
                    tableOperationRecords.ticketcode = request.newticketcode;
                    // The copy restarts its duration at zero and gets the current time as its
                    // creation time.
                    tableOperationRecords.durationtime = "0";
                    tableOperationRecords.durationsecond = 0;
                    tableOperationRecords.createtime = StringHelper.ToDateTimeStr(DateTime.Now);
                    TableOperationRecordsManager.Add(tableOperationRecords);
                }

                //如果是结错台订单，则要重新占用该桌台
                if ("结错桌台" == request.offsetreason && tableConfig != null)
                {
                    // Status "1" marks the table as occupied again, now tied to the new ticket and
                    // the bill's guest count, price and start time.
                    tableConfig.appointmentStatus = "1";
                    tableConfig.eatnum = bill.eatnum;
                    tableConfig.orderPrice = bill.orderPrice;
                    tableConfig.tableTicketcode = request.newticketcode;
                    tableConfig.diningTime = bill.orderStartTime;
                    tableConfig.shopcode = bill.shopcode;
                    tableConfig.branchcode = bill.branchcode;
                    tableConfig.tableno = bill.tableno;
                    new RestaurantTableConfigManager().UpdateEntity(tableConfig);
                }

                // In the 结错桌台 path, Data still holds the check time from the table save.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("findOrderNo err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;

        }




    }




}
