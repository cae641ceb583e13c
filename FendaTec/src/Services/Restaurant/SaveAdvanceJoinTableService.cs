/*
 * Creates an advance table-join record for the logged-in user's shop and branch and marks the
 * listed tables as joined. The request JSON is logged and deserialized. When the network status is
 * "1" the request goes to the online sync service, whose returned joincode and joinno replace the
 * local ones; otherwise the join is numbered locally from the highest existing joinno. Only on
 * success is the record stored and the tables updated, and any exception is logged and returned as
 * a failed result.
 */
using System;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "saveAdvanceJoinTable")]
    public class SaveAdvanceJoinTableService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult serviceResult = new ServiceResult();
            LogHelper.AddTableLog("saveAdvanceJoinTable", obj.ToString());
            try
            {
                Dao.Restaurant.AdvanceJoinTableManager advanceJoinTableManager = new Dao.Restaurant.AdvanceJoinTableManager();
                Dao.Restaurant.RestaurantTableConfigManager restaurantTableConfigManager = new Dao.Restaurant.RestaurantTableConfigManager();
                var objRequest = (Services.Restaurant.Request.AdvanceJoinTableRequest)Newtonsoft.Json.JsonConvert.DeserializeObject<Services.Restaurant.Request.AdvanceJoinTableRequest>(obj.ToString());

                var loginUserEntity = Manager.LoginUserManager.Instance.UserEntity;


                Models.Restaurant.AdvanceJoinTableEntity advanceJoinTable = new Models.Restaurant.AdvanceJoinTableEntity
                {
                    shopcode = loginUserEntity.shopcode,
                    branchcode = loginUserEntity.branchcode,
                    joincode = SaveAdvanceTableService.GetReserveCode(),
                    joinstatus = "1",
                    createtime = FendaTec.Common.StringHelper.ToDateTimeStr(DateTime.Now)
                };
                // Preset so the offline branch reaches the save block; the online branch replaces
                // the whole result, so there its success flag decides instead.
                serviceResult.IsSuccess = true;
                if (FendaTec.Common.RuntimeContext.Instance.NetworkStatus == "1") //有网络
                {
                    serviceResult = SyncOnlineService.SavePosAdvanceJoinTable(objRequest);
                    if (serviceResult.IsSuccess)
                    {
                        // The server's codes override the locally generated joincode, so the
                        // stored record carries the values the sync service returned.
                        advanceJoinTable.joincode = ((dynamic)serviceResult.Data).joincode;
                        advanceJoinTable.joinno = ((dynamic)serviceResult.Data).joinno;
                    }
                }
                else
                {
                    advanceJoinTable.joincode = advanceJoinTable.joincode;
                    // Local numbering takes the next number, so with a highest current joinno of 4
                    // this join gets 5.
                    advanceJoinTable.joinno = advanceJoinTableManager.GetJoiningMaxJoinno() + 1;
                }
                if (serviceResult.IsSuccess)
                {

                    advanceJoinTableManager.Add(advanceJoinTable);

                    // tableno is a comma-separated list, so "3,5" becomes tables "3" and "5", each
                    // tagged with this join's code and number.
                    restaurantTableConfigManager.UpdateJoinTableStatus(advanceJoinTable.joincode, advanceJoinTable.joinno.ToString(),
                                objRequest.tableno.Split(',').ToList());


                    serviceResult.Data = advanceJoinTable;
                    serviceResult.IsSuccess = true;
                    return serviceResult;
                }
                else
                {
                    // On a failed online save nothing is stored locally, and the sync service's
                    // result is passed back unchanged.
                    return serviceResult;
                }
                
            }
            catch (Exception ex)
            {
                LogHelper.Error("saveAdvanceJoinTable err", ex);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
                return serviceResult;
            }

        }
    }
}
