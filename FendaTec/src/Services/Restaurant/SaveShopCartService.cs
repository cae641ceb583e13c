/*
 * Upserts a restaurant shopping-cart row from the request. The row found by GetEntityData is
 * reused, or a new one is created when none exists, and every field is overwritten from the
 * request. The row is saved locally, then an online copy is started in the background and success
 * is returned.
 */
using System;
using System.Threading.Tasks;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "saveShopCart")]
    public class SaveShopCartService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(Object obj)
        {
            ServiceResult result = new ServiceResult();
            Dao.Restaurant.RestaurantShopCarManager dal = new Dao.Restaurant.RestaurantShopCarManager();
            try
            {
                SaveShopCartRequest request = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveShopCartRequest>(obj.ToString());
                var entity = dal.GetEntityData(request);
                if (entity == null)
                {
                    entity = new RestaurantShopCarEntity();
                }
                entity.shopcode = request.shopcode;
                entity.branchcode = request.branchcode;
                entity.devicecode = request.devicecode;
                entity.tableno = request.tableno;
                entity.orderdata = request.orderdata;
                entity.ticketcode = request.ticketcode;
                entity.joincode = request.joincode;
                // Both timestamps are set to now, even when an existing row is being updated.
                entity.createtime = System.DateTime.Now;
                entity.updatetime = System.DateTime.Now;
                dal.SaveOrUpdate(entity);
                // The online sync is not awaited, so success returns at once and an exception
                // inside SaveShopCar never reaches the catch block below.
                Task.Factory.StartNew((() => {
                    SyncOnlineService.SaveShopCar(request);
                }));
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("saveShopCart err", ex);
                result.IsSuccess = false;
                result.ErrorMessge = "系统异常:" + ex.Message;
            }
            return result;
        }

    }
}
