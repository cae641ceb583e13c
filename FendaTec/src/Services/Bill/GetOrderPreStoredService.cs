/*
 * Returns one page of stored orders with the given order status, plus the total match count.
 * Results are filtered by shop and branch codes taken from the request or, when absent, from the
 * logged-in user.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 获取挂起单
    /// </summary>
    [ServiceMapper(Mapper = "GetOrderPreStored")]
    public class GetOrderPreStoredService
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            int count = 0;
            try
            {
                string orderstatus = obj.orderstatus;
                int pageindex = obj.pageindex;
                int pageSize =obj.pagesize;
                // The as string check treats a null, empty or non-string shopcode as absent, so
                // the logged-in user's code is used instead; the same holds for branchcode below.
                string shopcode = !string.IsNullOrEmpty(obj.shopcode as string) ? obj.shopcode : LoginUserManager.Instance.UserEntity.shopcode;
                string branchcode = !string.IsNullOrEmpty(obj.branchcode as string) ? obj.branchcode : LoginUserManager.Instance.UserEntity.branchcode;

                // count is filled through ref by the manager and becomes total, separate from the
                // page list.
                var pres = new PreOrderStoredEntityManager().GetList(orderstatus, shopcode, branchcode, pageindex, pageSize, ref count);


                result.Data = new
                {
                    total = count,
                    list = pres
                };
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetOrderPreStored err", ex);
                result.IsSuccess = false;
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
            }
            return result;
        }
    }
}
