/*
 * Splits a stored order by relaying the request to a remote service. It looks up the local bills
 * for the source ticket and every target ticket, and builds an API request from the source bill's
 * identifiers, the logged-in user's branch and the requested commodities and orders. It sends that
 * request through EvderiaManager and sets IsSuccess from the response's success field. Any
 * exception is logged and returned as a failure with its message.
 */
using System;
using System.Linq;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 拆分订单
    /// </summary>
    [FendaTec.Actions.ServiceMapper(Mapper = "storageSplitOrder")] 
    public class StorageSplitOrderService : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var result = new ServiceResult();
            try
            {
                LogHelper.AddTableLog($"storageSplitOrder",obj.ToString());
                var request =
                    JsonConvert.DeserializeObject<StorageSplitOrderRequest>(obj.ToString());
                var dao = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                var tickcodes = new List<string>();
                tickcodes.Add(request.ticketcode);
                // The source ticket and each target ticket go into one list, so a single lookup
                // returns every bill that is needed.
                tickcodes.AddRange(request.orders.Select(t => t.ticketcode));
                var localOrders = dao.GetBillListByTicketCode(tickcodes);
                // If no local bill has the source ticket code, order is null, and reading its
                // fields below throws into the catch block, which returns a failure.
                var order = localOrders.Where(t => t.ticketcode == request.ticketcode).FirstOrDefault();
                // This query is deferred, so it is filtered again on each pass of the loop below.
                var splits = localOrders.Where(t => t.ticketcode != request.ticketcode);
                var param = new StorageSplitOrderApiRequest()
                {
                    orderno = order.orderno,
                    ticketcode = order.ticketcode,
                    shopcode = order.shopcode,                    
                    loginuserbranchcode = LoginUserManager.Instance.UserEntity.branchcode,
                    loginuserbranchname = LoginUserManager.Instance.UserEntity.branchname,
                    commoditys = request.commoditys,
                    orders = request.orders,
                };
                foreach (var request_order in param.orders)
                {
                    // Each target order gets the local order number for its ticket code, or null
                    // if no local bill has that code.
                    request_order.orderno = splits.Where(t => t.ticketcode == request_order.ticketcode).FirstOrDefault()?.orderno;
                }
                var obj_json = new EvderiaManager().StorageSplitOrder(JsonConvert.SerializeObject(param));
                dynamic obj_result = JsonConvert.DeserializeObject(obj_json.Result);
                // The value is compared as text, so either a numeric 1 or the string "1" counts as
                // success.
                if (!"1".Equals(obj_result.success.ToString()))
                {
                    LogHelper.Error($"storageSplitOrder异常： {obj_result.errorMsg.ToString()} ", "【拆分订单】", false);
                }
                result.IsSuccess = obj_result.success.ToString() == "1";
            }
            catch (Exception ex)
            {
                LogHelper.Error("findOrderNo err", ex, "", false);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }
    }
}
