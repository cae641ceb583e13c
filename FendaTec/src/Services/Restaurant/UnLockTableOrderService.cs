/*
 * Releases a table-order lock. The request is logged, the local lock record for the given table
 * number and device id is deleted, and the release is then passed to the online sync.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "unLockTableOrder")]
    public class UnLockTableOrderService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            ServiceResult serviceResult = new ServiceResult();
            LogHelper.AddTableLog("unLockTableOrder", obj.ToString());
            try
            {
                LockTablOrderRequest lockTableOrderRequest = JsonConvert.DeserializeObject<LockTablOrderRequest>(obj.ToString());
                _ = LoginUserManager.Instance.UserEntity;
                // The local delete runs first, so if the sync call throws, the local lock is
                // already gone while the caller still receives a failure.
                new LockTableOrderManager().Delete(lockTableOrderRequest.tableno, lockTableOrderRequest.deviceid);
                SyncOnlineService.UnLockTablOrder(lockTableOrderRequest);
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Unlike the other services, no ErrorMessge is set here, so the caller sees only
                // IsSuccess false and the details exist only in the log.
                LogHelper.Error("unLockTableOrder err:", ex, "", false);
                serviceResult.IsSuccess = false;
                return serviceResult;
            }
        }
    }
}
