/*
 * Forwards a stock check for ordinary items to the remote manager and returns its data. The
 * request is logged, sent as a JSON-encoded string, and the reply parsed dynamically. A reply
 * whose success flag isn't "1" is only logged, and the call still reports success. Exceptions
 * become a failed result carrying their message.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "checkquerysale")]
    public class CheckQuerySaleService : ServiceSupplyLogic
    {
        /// <summary>
        /// 校验普通商品带库存数量
        /// </summary>
        [ServiceMethodExecuter()]
        public ServiceResult Fun(Object obj)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                LogHelper.AddTableLog("checkquerysale", obj.ToString());
                var user = LoginUserManager.Instance.UserEntity;
                // The incoming object's text is serialized again, so the body is a quoted JSON
                // string rather than the object itself; .Result blocks until the call finishes.
                var requestResult = new EvderiaManager().CheckQuerySale(JsonConvert.SerializeObject(obj.ToString())).Result;
                //返回结果处理
                dynamic responseObj = JsonConvert.DeserializeObject(requestResult);
                if (!"1".Equals(responseObj.success.ToString()))
                {
                    LogHelper.Error(string.Format("CheckQuerySale异常： {0} ", responseObj.errorMsg.ToString()), "【下单校验普通商品带库存数量】", false);
                }
                // Data stays null when the reply has no data field.
                if (responseObj != null && responseObj.data != null)
                {
                    result.Data = responseObj.data;
                }
                result.IsSuccess = true;
                return result;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("findOrderNo err", ex, "", false);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }
    }
}
