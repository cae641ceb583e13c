/*
 * Replaces the locally stored packing-fee configuration with the one returned by a remote query.
 * The JSON reply is read dynamically; a success flag other than "1" throws its error message. A
 * non-empty configitem leads to deleting existing records and saving the entity stamped with the
 * logged-in user's branch code; otherwise records are only deleted.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingPackFeemanage : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public void Func()
        {
            try
            {
                var request = new EvderiaManager();

                // Result blocks this thread until the query finishes.
                dynamic result = JsonConvert.DeserializeObject(request.QueryPackFeemanage().Result);

                if (!"1".Equals(result.success.ToString()))
                {
                    throw new Exception(result.errorMsg.ToString());
                }
                // When data is null nothing is deleted, and success is still logged.
                if (result != null && result.data != null)
                {
                    var PackFeemanageEntity = result.data?.ToObject<PackFeemanageEntity>();

                    PackFeemanageManager PackFeemanageManager = new PackFeemanageManager();

                    if (PackFeemanageEntity != null && !string.IsNullOrEmpty(PackFeemanageEntity.configitem))
                    {
                        PackFeemanageManager.DelAllPackFeemanage();
                        PackFeemanageEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                        PackFeemanageManager.Save(PackFeemanageEntity);
                    }
                    else
                    {
                        PackFeemanageManager.DelAllPackFeemanage();
                    }
                }

                LogHelper.Info("加载打包费配置项成功", "", false);
            }
            catch (Exception ex)
            {
                // Every failure, including the thrown errorMsg, ends here and is only logged.
                LogHelper.Error("加载打包费配置项异常", ex, "", false);
            }
        }
    }
}
