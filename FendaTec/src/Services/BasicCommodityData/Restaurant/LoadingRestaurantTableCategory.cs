/*
 * Refreshes the locally stored restaurant table categories from a remote list, but only when the
 * product code is "7" or "8". Each fetched entry is stamped with the logged-in user's shop and
 * branch codes, and then all stored rows are replaced. Any exception is logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;

namespace FendaTec.Services.BasicCommodityData.Restaurant
{
    /// <summary>
    /// 查询全部桌台分类
    /// </summary>
    public class LoadingRestaurantTableCategory : ServiceSupplyLogic
    {
        /// <summary>
        ///  查询全部桌台分类
        /// </summary>
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                if (FendaTec.Bizlogic.AppContext.Instance.Productcode != "7" && FendaTec.Bizlogic.AppContext.Instance.Productcode != "8")
                {
                    return;
                }
                // .Result blocks until the request finishes, and the JSON is parsed dynamically,
                // so fields are read by name at run time.
                dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(new Manager.EvderiaManager().GetRestaurantTableCategoryList().Result);
                // A success value other than "1" is only logged, and the data is still checked and
                // stored below.
                if (!"1".Equals(result.success.ToString()))
                {
                    Utils.LogHelper.Error(string.Format("LoadingRestaurantTableCategory异常： {0} ", result.errorMsg.ToString()), "【查询全部桌台分类】");
                }
                if (result != null && result.data != null)
                {
                    List<Models.Restaurant.RestaurantTableCategoryEntity> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.Restaurant.RestaurantTableCategoryEntity>>(result.data.list.ToString());
                    var user = Manager.LoginUserManager.Instance.UserEntity;
                    list.ForEach(x => { x.shopcode = user.shopcode; });
                    list.ForEach(x => { x.branchcode = user.branchcode; });
                    var bll = new Dao.Restaurant.RestaurantTableCategoryManager();
                    // Deleting before adding means the store ends up holding only the fetched
                    // list, not a merge with the old rows.
                    bll.DelAllInfo();
                    bll.Add(list);
                }
                // Success is logged even when data was null and nothing was stored.
                Utils.LogHelper.Info("查询全部桌台分类成功", "");
            }
            catch (Exception e)
            {
                Utils.LogHelper.Error("查询全部桌台分类异常", e, "");
            }
        }

    }
}
