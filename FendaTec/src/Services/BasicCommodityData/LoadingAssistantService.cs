/*
 * Refreshes the locally stored sales/service assistant list, but only for product codes "7" and
 * "8". It fetches the list through EvderiaManager and reads the reply as dynamic JSON. If data is
 * present, it calls DelAllInfo and then saves one entity holding the raw data JSON, tagged with
 * the logged-in user's shop and branch codes. Exceptions are logged, not rethrown.
 */
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Manager;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载销售/服务导购
    /// </summary>
    public class LoadingAssistantService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public void Func()
        {
            try
            {
                if (AppContext.Instance.Productcode != "7" && AppContext.Instance.Productcode != "8")
                {
                    return;
                }

                EvderiaManager manager = new EvderiaManager();
                dynamic result = JsonConvert.DeserializeObject(manager.GetAssistantList().Result);
                // A non-"1" success flag is only logged; it does not stop the method, so any data
                // in the reply is still stored.
                if (!"1".Equals(result.success.ToString()))
                {
                    string log = string.Format("AssistantManager： {0} ", result.errorMsg.ToString());
                    LogHelper.Error(log, "【查询销售/服务导购列表】");
                }
                // With no data, existing records are left untouched, yet the success message below
                // is still logged.
                if (result != null && result.data != null)
                {
                    AssistantManager manage = new AssistantManager();
                    // Runs just before Save, so the new entity follows whatever DelAllInfo
                    // removes.
                    manage.DelAllInfo();
                    AssistantEntity entity = new AssistantEntity
                    {
                        shopcode = LoginUserManager.Instance.UserEntity.shopcode,
                        branchcode = LoginUserManager.Instance.UserEntity.branchcode,
                        assistantjson= result.data.ToString(),
                        createtime=DateTime.Now,
                        updatetime=DateTime.Now
                };
                    manage.Save(entity);
                }
                LogHelper.Info("查询销售/服务导购成功");

            }
            catch (Exception ex)
            {
                LogHelper.Error("查询销售/服务导购异常", ex);
            }
        }
    }
}
