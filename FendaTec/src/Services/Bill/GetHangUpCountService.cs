/*
 * Returns the number of hung-up stored orders for the logged-in user's shop and branch; a failure
 * yields a system error code.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取挂起单总数量
    /// </summary>
    [ServiceMapper(Mapper = "GetHangUpCount")]
    public class GetHangUpCountService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                PreOrderStoredEntityManager manager = new PreOrderStoredEntityManager();
                // Both codes come from the logged-in user, so if no user entity is set, this line
                // throws and the catch reports the error.
                string shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                string branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                string hangUpCount = manager.GetHangUpCount(shopcode, branchcode);
                // The count is passed on as the string the manager returns, not converted to a
                // number.
                result.Data = new { count = hangUpCount };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetHangUpCount err:(return 0)", ex);
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
            }
            return result;
        }
    }
}
