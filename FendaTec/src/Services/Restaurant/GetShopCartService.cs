/*
 * Serves queryShopCart. The request is deserialized as SaveShopCartRequest, and the cart entity
 * that RestaurantShopCarManager returns for it becomes Data.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "queryShopCart")]
    public class GetShopCartService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            var resutl = new ServiceResult();
            var manager = new RestaurantShopCarManager();
            // Deserialization runs inside the try, so malformed JSON is reported as a failed
            // result instead of throwing. The single return after the catch covers both the
            // success and failure paths.
            try
            {
                var request = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveShopCartRequest>(obj.ToString());
                var entity = manager.GetEntityData(request);
                resutl.Data = entity;
                resutl.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("saveShopCart err", ex, "", false);
                resutl.IsSuccess = false;
                resutl.ErrorMessge = "系统异常:" + ex.Message;
            }
            return resutl;
        }
    }
}
