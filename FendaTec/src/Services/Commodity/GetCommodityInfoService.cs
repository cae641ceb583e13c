/*
 * Returns the commodity information loaded by CommodityInfoVMManager for the logged-in user, or a
 * login-error result when nobody is logged in.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Commodity
{
    [ServiceMapper(Mapper = "GetCommodityInfo")]
    public class GetCommodityInfoService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(object param)
        {
            ServiceResult result = new ServiceResult();
            if (LoginUserManager.Instance.Login)
            {

                CommodityInfoVMManager dao = new CommodityInfoVMManager(LoginUserManager.Instance.UserEntity);
                // The request parameter is not used; only the logged-in user entity is passed to
                // the manager.
                CommodityInfoVM entity = dao.GetCommodityInfo();
                result.Data = entity;
                result.ErrorMessge = "获取所有商品信息成功";
                result.IsSuccess = true;

            }
            else
            {
                // IsSuccess is not set on this path, so it keeps the ServiceResult default.
                result.errorCode = ErrorCode.LoginError.GetHashCode().ToString();
                result.ErrorMessge = "用户未登陆";
            }
            return result;
        }
    }
}
