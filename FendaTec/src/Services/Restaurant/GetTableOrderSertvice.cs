/*
 * Holds two entry points around table orders. Fun serves queryTableOrder: it loads the bill for a
 * ticket code, attaches its pause records and a derived pause status, and for joined tables copies
 * the table's category into the bill. GetPrintOrderInfo runs only on the main POS. Given a
 * websocket message naming a ticket and detail codes, it reloads the bill's order info through
 * LoadingRestaurantTableConfig when the stored bill lacks any of those codes.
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
using FendaTec.Services.BasicCommodityData.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryTableOrder")]
    public class GetTableOrderSertvice : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var resutl = new ServiceResult();
            try
            {
                UserEntity userEntity = LoginUserManager.Instance.UserEntity;
                QueryTableOrderRequest queryTableOrderRequest = JsonConvert.DeserializeObject<QueryTableOrderRequest>(obj.ToString());
                var entity = new BillEntityManager().GetBillByTicketCode(queryTableOrderRequest.ticketcode);
                if (entity != null)
                {
                    // tablenum mirrors tableno so clients reading either name get the table
                    // number.
                    entity.tablenum = entity.tableno;
                    var tableBillPausesTimeList = new TableBillPausesTimeManager().GetDataList(queryTableOrderRequest.ticketcode);
                    entity.suspendTableList = tableBillPausesTimeList;
                    //判断是否有暂停记录，给应用端返回状态
                    entity.pausesstatus = "0";
                    // pausesstatus becomes 1 if any pause record has status 1, otherwise it stays
                    // 0; an empty list gives 0.
                    if (tableBillPausesTimeList.FirstOrDefault(t => t.status == "1") != null)
                    {
                        entity.pausesstatus = "1";
                    }

                    // The category is refreshed from the table config only for bills with both a
                    // joincode and a table number. The category and tablecategory fields receive
                    // the same values.
                    if (!string.IsNullOrEmpty(entity.joincode) && !string.IsNullOrEmpty(entity.tableno))
                    {
                        var tableManager = new RestaurantTableConfigManager();
                        var tableEntity = tableManager.GetTableConfigInfo(entity.tableno);
                        if (tableEntity != null)
                        {
                            entity.categorycode = tableEntity.categorycode;
                            entity.categoryname = tableEntity.categoryname;
                            entity.tablecategorycode = tableEntity.categorycode;
                            entity.tablecategoryname = tableEntity.categoryname;
                        }
                    }
                }
                resutl.Data = entity;
                resutl.IsSuccess = true;
                return resutl;
            }
            catch (Exception ex)
            {
                LogHelper.Error("queryTableOrder err", ex, "", false);
                resutl.IsSuccess = false;
                resutl.ErrorMessge = "系统异常:" + ex.Message;
            }
            return resutl;
        }

        /// <summary>
        /// 主机判断最新小程序订单商品实际下单数据
        /// </summary>
        /// <param name="msg"></param>
        public static void GetPrintOrderInfo(string msg)
        {
            try
            {
                // Non-main terminals return immediately, so only the main POS can trigger the
                // reload.
                if (!RuntimeContext.Instance.IsMainPos)
                {
                    //非主机不处理
                    return;
                }
                var messageEntity = JsonConvert.DeserializeObject<FendaTec.Bizlogic.WebSocketHost.MessageEntity>(msg);
                // messageextras is itself a JSON string, parsed dynamically to read ticketcode and
                // detailCodes. detailCodes is turned back into text and then parsed as a list of
                // strings.
                dynamic msgscanData = JsonConvert.DeserializeObject<dynamic>(messageEntity.messageextras);
                string ticketCode = msgscanData?.ticketcode;
                string detailCodes = msgscanData?.detailCodes.ToString();
                if (string.IsNullOrEmpty(ticketCode) || string.IsNullOrEmpty(detailCodes))
                {
                    return;
                }
                var detailCodeList = JsonConvert.DeserializeObject<List<string>>(detailCodes);
                var bill = new BillEntityManager().GetBillByTicketCode(ticketCode);
                if (bill == null || bill.commoditys == null || bill.commoditys.Count == 0)
                {
                    return;
                }
                // Counts the bill lines whose detailcode appears in the message list. For example,
                // list [a,b,c] against bill lines a and b gives 2 versus 3, so the reload runs. If
                // all three are present, the order is already local and nothing happens.
                int existsCodes = bill.commoditys.Count(t => detailCodeList.Contains(t.detailcode));
                if (existsCodes == detailCodeList.Count)
                {
                    return;
                }
                LoadingRestaurantTableConfig.GetBillOrderInfo(ticketCode, false);
            }
            catch (Exception ex)
            {
                // The method returns nothing, so failures are only logged.
                LogHelper.Error("GetPrintOrderInfo err", ex, "", false);
            }
        }
    }
}
