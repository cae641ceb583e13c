/*
 * Cancels a table join by join code. It clears the join in the local table configuration and marks
 * the advance join record with status "3". It then returns the cloud sync's result as the service
 * result.
 */
using System;
using FendaTec.Actions;
using System.Web;
using FendaTec.Entity;
using FendaTec.Common;
using FendaTec.Models.Restaurant;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Manager;
using FendaTec.Dao.Restaurant;
namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 取消合台
    /// {"joincode": "1405941407766277", "tableno": "川渝二层1688011"}
    /// </summary>
    [ServiceMapper(Mapper = "cancelJoinTable")]
    public class CancelJoinTableService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("cancelJoinTable", obj.ToString());
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                var loginUser = LoginUserManager.Instance.UserEntity;
                CancelJoinTableRequest putReq = JsonConvert.DeserializeObject<CancelJoinTableRequest>(obj.ToString());
                // The local steps run first. If either throws, the cloud call is skipped and a
                // failed result with the exception message is returned.
                new RestaurantTableConfigManager().CancelJoinTable(putReq.joincode);
                new AdvanceJoinTableManager().UpdateJoinTableStatus(putReq.joincode, "3");
                // The cloud result replaces the local one, so the caller sees the sync's success
                // or failure even though the local changes are already made.
                serviceResult = SyncOnlineService.UpdatePosAdvanceJoinTableCancel(putReq);
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("cancelJoinTable err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;

            }
            return serviceResult;
        }
    }
}
