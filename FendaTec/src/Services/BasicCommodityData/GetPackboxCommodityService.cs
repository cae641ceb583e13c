/*
 * Returns the packing-box commodities for the logged-in user through SPUManager. On an exception,
 * the error is logged, errorCode is set to SysError, and Data and IsSuccess are left unset.
 */
using System;
using FendaTec.Bizlogic;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    ///<summary>
    ///获取打包盒商品
    ///</summary>
    [Actions.ServiceMapper(Mapper = "getpackboxcommodity")]
    public class GetPackboxCommodityService : Actions.ServiceSupplyLogic
    {
        [Actions.ServiceMethodExecuter]
        public ServiceResult GetPackboxCommodity(dynamic param)
        {
            var serviceResult = new ServiceResult();
            try
            {
                // A new manager is built on every call, so it always uses the current login's user
                // entity.
                var spuManager = new SPUManager(Manager.LoginUserManager.Instance.UserEntity);
                serviceResult.Data = spuManager.GetPackboxCommodity();
                serviceResult.IsSuccess = true;//20170226 直接返回本地缓存数据

            }
            catch (Exception ex)
            {
                LogHelper.Error("GetPackboxCommodity err", ex);
                serviceResult.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                return serviceResult;
            }
            return serviceResult;
        }
    }
}
