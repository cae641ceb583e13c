/*
 * Fetches user data from EvderiaManager and checks both the HTTP result and the payload's success
 * flag. It then hands the data section to SaveUserInfo and caches the shop's industryid under the
 * "shop" key; any failure or exception is logged and returns false.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Utils;
using Newtonsoft.Json.Linq;


namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 更新商品数据业务 0 
    /// </summary>
    public partial class LoadUserData : FendaTec.Actions.ServiceSupplyLogic
    {



        [FendaTec.Actions.ServiceMethodExecuter]
        public bool Func()
        {
            try
            {
                CommonHttpResponse result = new EvderiaManager().GetUserDataInfo();
                if (!result.IsSuccess)
                {
                    LogHelper.Error("GetUserDataInfo", result.ErrorMessge);
                    return false;
                }

                // The JSON is parsed as dynamic, so a missing field only fails at runtime, where
                // the catch below turns it into false.
                dynamic o = JsonConvert.DeserializeObject(result.Result);
                // Any value other than "1" counts as failure.
                if (o.success != "1")
                {
                    LogHelper.Error("GetUserDataInfo DeserializeObject ", result.ErrorMessge);
                    return false;
                }


                SaveUserInfo(o.data);


                // This is reached only if SaveUserInfo did not throw; the cache holds a JSON
                // object with industryid as its only field.
                ConfigInfoEntityManager cM = new ConfigInfoEntityManager();
                cM.SetDataToCache("shop", JsonConvert.SerializeObject(new
                {
                    industryid = o.data.basicmap.shopmap.industryid
                }));


                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadUserData", ex);
                return false;
            }
        }
    }
}
