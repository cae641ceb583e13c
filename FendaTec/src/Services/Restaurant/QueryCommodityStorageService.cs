/*
 * Sends the raw request text to the storage query of EvderiaManager, waits for the reply and
 * returns its data field. A success flag other than "1" is only logged, so the result still
 * reports success. Only exceptions, such as an unreadable reply, produce a failure result.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryCommodityStorage")]
    public class QueryCommodityStorageService: ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                LogHelper.AddTableLog("queryCommodityStorage", obj.ToString());
                var user = LoginUserManager.Instance.UserEntity;
                // Serializing the request string wraps it as a JSON string literal, and .Result
                // blocks this thread until the query finishes.
                dynamic outputContext = Newtonsoft.Json.JsonConvert.DeserializeObject(new EvderiaManager().QueryCommodityStorage(Newtonsoft.Json.JsonConvert.SerializeObject(obj.ToString())).Result);
                if (!"1".Equals(outputContext.success.ToString()))
                {
                    LogHelper.Error(string.Format("queryCommodityStorage异常： {0} ", outputContext.errorMsg.ToString()), "【查询可售库存数量】", false);
                }
                if (outputContext != null && outputContext.data != null)
                {
                    // When the reply has no data, Data keeps the default from the new
                    // ServiceResult.
                    result.Data = outputContext.data;
                }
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
