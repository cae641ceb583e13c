/*
 * Records a batch of pause intervals for one ticket. Each requested interval becomes a pause
 * entity stamped with the logged-in user's shop and branch codes. The whole request is then sent
 * to the online service, and the entities are saved locally only when that call succeeds. An
 * exception from building, syncing or saving is logged and returned as a failed result carrying
 * the exception message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 批量添加暂停记录
    /// </summary>
    [ServiceMapper(Mapper = "tableBatchPausesTime")]
    public class BatchPausesTimeService : ServiceSupplyLogic
    {

        /// <summary>
        ///  执行方法
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult Fun(object obj)
        {
            LogHelper.AddTableLog("tableBatchPausesTime", obj.ToString());
            FendaTec.Entity.ServiceResult result = new FendaTec.Entity.ServiceResult();
            var tableBillPausesTimeManager = new TableBillPausesTimeManager();
            var restaurantTableConfigManager = new RestaurantTableConfigManager();
            var userEntity = LoginUserManager.Instance.UserEntity;
            BatchPausesTimeRequest req = JsonConvert.DeserializeObject<BatchPausesTimeRequest>(obj.ToString());
            try
            {
                List<TableBillPausesTimeEntity> tableBillPausesTimeEntities = new List<TableBillPausesTimeEntity>();
                // Every entity shares the request's ticketcode. A null endtime or orderterminal is
                // stored as an empty string, while pausestimes is computed from the raw start and
                // end values.
                foreach (var item in req.suspendList)
                {
                    TableBillPausesTimeEntity tableBillPausesTimeEntity = new TableBillPausesTimeEntity
                    {
                        shopcode = userEntity.shopcode,
                        branchcode = userEntity.branchcode,
                        ticketcode = req.ticketcode,
                        starttime = item.starttime,
                        endtime = item.endtime ?? "",
                        pausestime = "",
                        orderterminal = item.orderterminal??"",
                        pausestimes = RestaurantUtils.TimeDifferenceFroMinutes(item.starttime, item.endtime).ToString(),
                        status = "0",
                        createtime = StringHelper.ToDateTimeStr(DateTime.Now),
                        updatetime = StringHelper.ToDateTimeStr(DateTime.Now)
                    };
                    tableBillPausesTimeEntities.Add(tableBillPausesTimeEntity);
                }
                // The online service gets the original request, not the built entities, and its
                // result is returned as is. A failed sync therefore saves nothing locally.
                result = SyncOnlineService.BatchPausesTime(req);
                if (result.IsSuccess)
                {
                    // If this save throws after a successful sync, the catch marks the same result
                    // as failed even though the online side already holds the pauses.
                    tableBillPausesTimeManager.SaveOrUpdateEntity(tableBillPausesTimeEntities);
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("tableBatchPausesTime err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }
    }
}
