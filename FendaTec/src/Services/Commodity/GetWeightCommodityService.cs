/*
 * Passes the request, serialized back to JSON, to SPUManager.GetWeightCommodity and returns its
 * items together with the total count that the call fills in.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Commodity
{
    [ServiceMapper(Mapper = "GetWeightCommodity")]
    public class GetWeightCommodityService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            int total = 0;
            try
            {
                var query = new SPUManager(LoginUserManager.Instance.UserEntity)
                    .GetWeightCommodity(Newtonsoft.Json.JsonConvert.SerializeObject(param), ref total);
                result.Data = new { totalItem = total, items = query };
                result.IsSuccess = true;                
            }
            catch (System.Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                // The error result keeps the same totalItem and items shape with an empty list, so
                // callers can read it like a success.
                result.Data = new { totalItem = 0, items = new List<SKUEntity>() };
                result.IsSuccess = false;
				LogHelper.Error("GetWeightCommodity err:",ex);
            }
            return result;
        }
    }
}
