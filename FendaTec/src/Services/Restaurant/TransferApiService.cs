/*
 * Forwards a parsed request through HttpHelper.HttpPost and returns the response's Data and Header
 * together as one anonymous object. Any exception, from parsing or from the post, is logged and
 * turned into a failed result carrying the exception message.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "transferApi")]
    public class TransferApiService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                _ = LoginUserManager.Instance.UserEntity;
                TransferApiRequest transferApiRequest = JsonConvert.DeserializeObject<TransferApiRequest>(obj.ToString());
                TransferApiResponse transferApiResponse = FendaTec.Utils.HttpHelper.HttpPost(transferApiRequest);
                // Only Data and Header are copied out of the response; any other members of
                // TransferApiResponse are not returned to the caller.
                serviceResult.Data = new
                {
                    Data = transferApiResponse.Data,
                    Header = transferApiResponse.Header
                };
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("transferApi err", ex, "", false);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
                return serviceResult;
            }
        }
    }
}
