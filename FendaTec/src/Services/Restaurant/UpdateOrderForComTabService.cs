/*
 * Handles the updateOrderForComTab request, which moves an order's data from the bill with
 * ticketcode onto the bill with newticketcode. Fun parses the request and loads both bills. It
 * moves the payment details locally, and when the source bill has status "7" it flags the target's
 * table as paying and gives the target bill that status. It then makes the same move through
 * EvderiaManager and checks the JSON reply it gets back. Any exception along the way is logged and
 * returned as a failed ServiceResult.
 */
using System;

using FendaTec.Models;
using FendaTec.Entity;
using FendaTec.Dao;
using FendaTec.Manager;

using FendaTec.Utils;
using FendaTec.Actions;
using FendaTec.Common;
using Newtonsoft.Json;
using FendaTec.Models.Restaurant;
using FendaTec.Dao.Restaurant;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "updateOrderForComTab")]
    public class UpdateOrderForComTabService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("updateOrderForComTab", obj.ToString());
            ServiceResult response = new ServiceResult();
            try
            {
                  
                var userModel = LoginUserManager.Instance.UserEntity;
                UpdateOrderForComTabRequest requestModel = JsonConvert.DeserializeObject<UpdateOrderForComTabRequest>(obj.ToString());
                BillEntityManager entityManager = new BillEntityManager(LoginUserManager.Instance.UserEntity);
                FendaTec.Dao.Restaurant.TableBillPausesTimeManager tableBillPausesTimeManager = new TableBillPausesTimeManager();
                FendaTec.Dao.Restaurant.TableOperationRecordsManager tableOperationRecordsManager = new TableOperationRecordsManager();
                FendaTec.Dao.Restaurant.RestaurantTableConfigManager restaurantTableConfigManager = new RestaurantTableConfigManager();
                // Both bills are loaded before anything is changed, because the order numbers of
                // both are passed to the local payment move and to the remote call.
                BillEntity orderModel = entityManager.GetBillInfoByTicketCode(requestModel.ticketcode);
                BillEntity neworderModel = entityManager.GetBillInfoByTicketCode(requestModel.newticketcode); 
                PayDetailEntityManager payDetailEntityManager = new PayDetailEntityManager();

                // This local move runs before the remote call. If the remote call later reports
                // failure, only the response carries that result.
                payDetailEntityManager.UpdateOrderForComTab(requestModel.ticketcode, requestModel.newticketcode,orderModel.orderno,neworderModel.orderno);

                // Only status "7" on the source bill is passed on to the target. Any other status
                // leaves the target bill's status and table flags unchanged.
                if (orderModel.orderstatus == "7")
                {
                    restaurantTableConfigManager.UpdateTableIsPaying(neworderModel.ticketcode);
                    entityManager.UpdateOrderStatus(requestModel.newticketcode, orderModel.orderstatus);
                }

                EvderiaManager manager = new EvderiaManager();
                var r = manager.UpdateOrderForComTab(requestModel.ticketcode, requestModel.newticketcode,orderModel.orderno,neworderModel.orderno);
                // The reply is read as dynamic JSON, and its success field is compared as a
                // string. "1" passes. Any other value, such as "0", returns errorMsg as the
                // failure message. A reply missing these fields throws and ends in the catch.
                dynamic result = JsonConvert.DeserializeObject(r.Result);
                if (!result.success.ToString().Equals("1"))
                {
                    LogHelper.Error(string.Format("updateOrderForComTab异常： {0} ", result.errorMsg.ToString()), "【updateOrderForComTab】");
                    response.IsSuccess = false;
                    response.ErrorMessge = result.errorMsg.ToString();
                    return response;
                }
                //完成合并操作
                response.IsSuccess = true;
                return response;

            }
            catch (Exception ex)
            {
                LogHelper.Error("findOrderNo err", ex);
                response.IsSuccess = false;
                // Exception text is returned to the caller, prefixed so it can be told apart from
                // a failure message returned by the remote service.
                response.ErrorMessge = "系统异常:" + ex.Message;
            }
            return response;
        }
    }
}
