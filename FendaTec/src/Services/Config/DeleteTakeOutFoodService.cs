/*
 * Deletes a take-out food record by SKU code. The record is looked up first; if there is none, the
 * method fails with a not-found message. Otherwise it deletes the record and reports success only
 * when rows were affected. Any exception becomes a failure carrying the DbError code and the
 * exception message.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using log4net;
using FendaTec.Config;
using FendaTec.Models;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "DeleteTakeOutFood")]
    public class DeleteTakeOutFoodService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter()]
        public ServiceResult DeleteTakeOutFood(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                // A missing param or key falls back to 0, which then goes to the lookup like any
                // other code.
                int skucode = param?.key ?? 0;
                TakeOutFoodManager manager = new TakeOutFoodManager();
                TakeOutFoodEntity entity = manager.GetTakeOutFoodEntityBySkuCode(skucode);
                int count = 0;
                // The lookup first separates a missing record from a delete that affects nothing;
                // both fail, but with different messages.
                if (entity == null)
                {
                    result.IsSuccess = false;
                    result.errorCode = ErrorCode.DbError.GetHashCode().ToString();
                    result.ErrorMessge = "未查到符合条件的记录";
                    return result;
                }
                count = manager.DeleteTakeOutFoodEntity(skucode);
                result.IsSuccess = (count > 0);
                result.ErrorMessge = count > 0 ? "删除成功" : "删除失败";
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.errorCode = ErrorCode.DbError.GetHashCode().ToString();
                result.ErrorMessge = ex.Message;
            }

            return result;
        }
    }
}
