/*
 * Lets a caller check whether a bill has changed by returning the bill's updatetime for a given
 * ticket code. The incoming object is turned back into text and read as a RestaurantBaseRequest.
 * The bill is then looked up through a BillEntityManager bound to the logged-in user, and any
 * error becomes a failed result with the exception message.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 判断账单是否已修改
    /// </summary>
    [ServiceMapper(Mapper = "orderIsModify")]
    public class OrderIsModifyService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                RestaurantBaseRequest request = JsonConvert.DeserializeObject<FendaTec.Services.Restaurant.Request.RestaurantBaseRequest>(obj.ToString());
                FendaTec.Dao.BillEntityManager manger = new FendaTec.Dao.BillEntityManager(LoginUserManager.Instance.UserEntity);
                BillEntity bill = manger.GetBillInfoByTicketCode(request.ticketcode);
                if(bill!=null)
                {
                    // When no bill matches, Data stays unset but IsSuccess is still true, so
                    // callers tell "not found" apart by the missing updatetime.
                    result.Data = new { updatetime = bill.updatetime };
                }
               
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("orderIsModify err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }
    }
}
