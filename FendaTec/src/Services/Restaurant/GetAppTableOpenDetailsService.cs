/*
 * Serves getAppTableOpenDetails. It deserializes the request, looks up table details by table
 * number through RestaurantTableConfigManager, and returns them. Before returning, it copies two
 * camel-case properties into their lowercase counterparts. Exceptions become a failed result that
 * carries the exception message after a fixed prefix.
 */
using System;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Actions;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "getAppTableOpenDetails")]
    public class GetAppTableOpenDetailsService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var resutl = new ServiceResult();
            try
            {
                LogHelper.AddTableLog("getAppTableOpenDetails", obj.ToString());
                var request = Newtonsoft.Json.JsonConvert.DeserializeObject<UpdateTableConfigByNoRequest>(obj.ToString());
                var tableConfigManager = new RestaurantTableConfigManager();
                var entity = tableConfigManager.GetTableDetailInfo(request.tableno);
                // A missing table produces a success result with null Data rather than an error.
                if (entity != null)
                {
                    // These copies make the same values readable under both the lowercase and
                    // camel-case property names on one entity.
                    entity.tableticketcode = entity.tableTicketcode;
                    entity.appointmentstatus = entity.appointmentStatus;
                }

                resutl.Data = entity;
                resutl.IsSuccess = true;
                return resutl;
            }
            catch (Exception ex)
            {
                LogHelper.Error("getAppTableOpenDetails err", ex, "", false);
                resutl.IsSuccess = false;
                resutl.ErrorMessge = "系统异常:" + ex.Message;
            }
            return resutl;
        }
    }
}
