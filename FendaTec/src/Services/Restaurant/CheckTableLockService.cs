/*
 * Checks whether the requesting device may use a table, and refuses when another device holds the
 * table's lock. The request is parsed from the object's text and the lock record is looked up by
 * table number. On a conflict, the table's current bill is loaded so the message can name the lock
 * holder.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Dao.Restaurant;
using FendaTec.Dao;
using FendaTec.Models.Restaurant;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "checkTableLock")]
    public class CheckTableLockService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public ServiceResult Fun(Object obj)
        {
            LogHelper.AddTableLog("checkTableLock", obj.ToString());
            ServiceResult result = new ServiceResult();
            LockTableOrderManager manager = new LockTableOrderManager();
            LockTablOrderRequest request = JsonConvert.DeserializeObject<LockTablOrderRequest>(obj.ToString());
            var loginUser = LoginUserManager.Instance.UserEntity;
            // Only a lock held by a different device blocks the table. The check passes when no
            // lock exists, when either device id is empty, or when the ids match.
            var lockOrder = manager.GetEntityData(request.tableno);
            //桌台加锁中
            if (lockOrder != null && !string.IsNullOrEmpty(lockOrder.deviceid) &&
                !string.IsNullOrEmpty(request.deviceid) && lockOrder.deviceid != request.deviceid)
            {
                //桌台开台中
                RestaurantTableConfigManager rtcmanager = new RestaurantTableConfigManager();
                RestaurantTableConfigEntity entity = rtcmanager.GetTableConfigInfo(request.tableno);
                var mana = new BillEntityManager(FendaTec.Manager.LoginUserManager.Instance.UserEntity);
                var tickentity = mana.GetBillByTicketCode(entity.tableTicketcode);
                // The format string has no placeholder, so this yields just "dynamic.anomaly".
                result.errorCode = string.Format("dynamic.anomaly", "");
                result.ErrorMessge = "当前桌台已进入结账状态-" + SaveTableOrderService.GetLockUserName(tickentity);
                result.IsSuccess = false;
                return result;
            }
            result.IsSuccess = true;
            return result;
        }
    }
}
