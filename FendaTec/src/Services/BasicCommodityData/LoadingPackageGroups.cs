/*
 * Refreshes the locally stored package groups and their details from the remote service. Groups
 * are fetched and checked, the stored ones are deleted and the new list saved, and then the
 * details go through the same steps. Any exception is only logged, so a failure in the details
 * stage leaves the groups already replaced.
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 加载套餐组合信息与组合套餐明细
    /// </summary>
    public class LoadingPackageGroups
    {
        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                EvderiaManager sapp = new EvderiaManager();

                dynamic jsonResutlts = JsonConvert.DeserializeObject(sapp.GetPackageGroups().Result);

                // Only a success value of "1" counts; anything else throws the service's errorMsg
                // before local data is touched.
                if (!"1".Equals(jsonResutlts.success.ToString()))
                {
                    throw new Exception(jsonResutlts.errorMsg.ToString());
                }
                PackageGroupContext context = new PackageGroupContext();
                context.DelAllPackageGroupByShopcodeAndBranchcode();
                // The delete has already run, so a null data field still clears the stored groups.
                context.Save(jsonResutlts.data == null ? null : jsonResutlts.data.list.ToObject<List<PackageGroupEntity>>());


                dynamic  jsres = JsonConvert.DeserializeObject(sapp.GetPackageGroupDetails().Result);

                if (!"1".Equals(jsres.success.ToString()))
                {
                    throw new Exception(jsres.errorMsg.ToString());
                }

                PackageGroupDetailContext packageGroupDetailContext = new PackageGroupDetailContext();
                packageGroupDetailContext.ClearAllInCurrentShopcodeAndBranchcode();
                packageGroupDetailContext.Save(jsres.data == null ? null : jsres.data.list.ToObject<List<PackageGroupDetailEntity>>());
                LogHelper.Info("加载套餐数据成功");
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so callers cannot see that loading failed.
                LogHelper.Error("加载套餐数据失败",e);
            }
        }
    }
}
