/*
 * Registers the sendWsMessage mapping with a method that ignores its input and always returns a
 * successful ServiceResult.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 测试
    /// </summary>
    [ServiceMapper(Mapper = "sendWsMessage")]
    public class SendWsMessageService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult result = new ServiceResult();

            try
            {
                // No message is sent and nothing is read from obj, so the caller only receives
                // IsSuccess true with no Data.
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getMainCashierInfo err", ex);

                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }

            return result;
        }
    }
}
