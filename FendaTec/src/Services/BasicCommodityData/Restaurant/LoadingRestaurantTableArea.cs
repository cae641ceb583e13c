/*
 * Refreshes the locally stored restaurant table areas from the remote service, but only when the
 * product code is 7 or 8. It parses the JSON reply, sets every area's shop and branch codes from
 * the logged-in user, and then replaces all stored rows with the new list. Any exception is logged
 * and never rethrown.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData.Restaurant
{
    /// <summary>
    /// 加载茶台的区域列表
    /// </summary>
    public class LoadingRestaurantTableArea : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                // For any other product code, the method returns without logging anything.
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }
                EvderiaManager evderiaManager = new EvderiaManager();

                // Reading .Result blocks this thread until the request completes.
                dynamic sourceObject = Newtonsoft.Json.JsonConvert.DeserializeObject(evderiaManager.GetRestaurantTableAreaList().Result);
                // A failed response is only logged, and the import below still runs whenever data
                // is present.
                if (!"1".Equals(sourceObject.success.ToString()))
                {
                    LogHelper.Error(string.Format("LoadingRestaurantTableArea异常： {0} ", sourceObject.errorMsg.ToString()), "【查询茶桌的区域列表】", false);
                }
                if (sourceObject != null && sourceObject.data != null)
                {
                    List<RestaurantTableAreaEntity> lstRea = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RestaurantTableAreaEntity>>(sourceObject.data.list.ToString());
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    lstRea.ForEach(x => x.shopcode = user.shopcode);
                    lstRea.ForEach(x => x.branchcode = user.branchcode);

                    RestaurantTableAreaManager dao = new RestaurantTableAreaManager();
                    // Clearing the table before adding rows makes it match the latest response
                    // instead of piling up duplicates.
                    dao.DelAllInfo();
                    dao.Add(lstRea);

                }

                // This is logged whenever no exception occurs, even after a failed response or an
                // empty reply.
                LogHelper.Info("查询茶桌的区域列表成功", "", false);
            }
            catch (Exception ex)
            {
                LogHelper.Error("查询茶桌的区域列表异常", ex, "", false);
            }
          

        }
    }
}
