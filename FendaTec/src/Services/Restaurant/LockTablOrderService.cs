/*
 * Serves lockTableOrder, claiming a table for a device before checkout. It rejects the call when a
 * local lock for the table already belongs to another device. Otherwise it asks SyncOnlineService
 * to lock the order. If that succeeds and no local lock existed, it records one with the current
 * user's shop and branch and the requesting device.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "lockTableOrder")]
    public class LockTablOrderService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("lockTableOrder", obj.ToString());
            var serviceResult = new ServiceResult();
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<LockTablOrderRequest>(obj.ToString());
            UserEntity userEntity = LoginUserManager.Instance.UserEntity;

            var lockOrderManager = new LockTableOrderManager();
            var enity = lockOrderManager.GetEntityData(request.tableno);
            // The conflict check needs both device ids to be non-empty and different. A missing id
            // on either side lets the request through, and the same device may lock again.
            if (enity != null && !string.IsNullOrEmpty(enity.deviceid) && !string.IsNullOrEmpty(request.deviceid) && enity.deviceid != request.deviceid)
            {
                serviceResult.ErrorMessge = "当前桌台已进入结账状态";
                serviceResult.IsSuccess = false;
                return serviceResult;
            }

            serviceResult = SyncOnlineService.LockTablOrder(request);
            if (!serviceResult.IsSuccess)
            {
                serviceResult.ErrorMessge = serviceResult.ErrorMessge;
                serviceResult.IsSuccess = false;
                return serviceResult;
            }

            // An existing lock for the same device is left as it is, so repeated calls add no
            // duplicate rows.
            if (enity == null)
            {
                var lockEntity = new LockTableOrderEntity()
                {
                    shopcode = userEntity.shopcode,
                    branchcode = userEntity.branchcode,
                    tableno = request.tableno,
                    deviceid = request.deviceid,
                    createtime = DateTime.Now
                };
                var nm = new LockTableOrderManager();
                nm.Add(lockEntity);
            }
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
