/*
 * Migrates device configuration into local storage by two separate paths. Fun asks a remote
 * endpoint for config using the logged-in user's shop, branch and device codes. It downloads the
 * granted JSON file to temp, reads it as a DeviceInstance list and migrates it for the user's shop
 * code. F checks tables on a first merge, migrates config and records the merge, logging failures
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FendaTec.Actions;
using Newtonsoft.Json;
using FendaTec.Models;
using FendaTec.Entity;
using FendaTec.Utils;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Bizlogic;
using FendaTec.Dao.ConfigDbManagers;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "mergeConfigAndDB")]
    public class DataMatchingService : ServiceSupplyLogic
    {
        /// <summary>
        /// 数据迁移(后台进行，不对外提供)
        /// </summary>
        [ServiceMethodExecuter]
        public void Fun()
        {
            string localFilePath = DownloadConfigFileToTemp();
            // An empty path means the endpoint did not return isvalid "1", so nothing is
            // downloaded or migrated.
            if (!string.IsNullOrEmpty(localFilePath))
            {
                // Null here means the temp file was not found, and migration is then skipped.
                List<DeviceInstance> stypeController = GetDownloadConfigJson(localFilePath);
                List<string> shopeCodeList = new List<string>()
                {
                    LoginUserManager.Instance.UserEntity.shopcode
                };
                if (shopeCodeList != null && stypeController != null)
                {
                    GetInstance<DataMigration>().MigrationDeviceAndBarcode(shopeCodeList, stypeController);
                }
            }
        }

        /// <summary>
        /// 数据迁移(后台进行，不对外提供)
        /// </summary>
        public void F()
        {
            // Any exception from the table check, the migration or the count record is caught and
            // only logged, so callers of F never see a failure.
            try
            {
                   //首次迁移 检查表是否创建了 没创建进行创建
                   if (GetInstance<MergeDataManager>().IsFirstMerge())
                    {
                        var configDb = GetInstance<DbContext<MergeData>>().ConfigDb;
                        // The table check runs before MigrationConfig on a first merge, so the
                        // migration finds its tables in place.
                        GetInstance<ConfigDbCheck>().CheckTable(configDb);
                    }

                     // If MigrationConfig throws, InsertMergeCount is skipped, so a merge is
                     // recorded only after a completed migration.
                     GetInstance<DataMigration>().MigrationConfig();

                    //首次迁移会记录
                    GetInstance<MergeDataManager>().InsertMergeCount();

            }
            catch
            {
                LogHelper.Error("MergeData err");
            }
        }


        #region //------------------------从接口下载配置文件-------------------------

        /// <summary>
        /// 保存配置文件
        /// </summary>
        private string DownloadConfigFileToTemp()
        {
            string url = string.Format(EnvironmentCache.Instance.EnvUrlHead, "/zl.bs.pos.posms.queryPosDeviceConfig.v5/1.0.0/action");
            var param = new Dictionary<string, string>();
            var user = LoginUserManager.Instance.UserEntity;
            param.Add("shopcode", user.shopcode);
            param.Add("branchcode", user.branchcode);
            param.Add("devicecode", EnvironmentCache.Instance.DeviceUniqueCode);
            param.Add("mt_shop_id", user.access_code);
            param.Add("account_id", user.account_id);
            param.Add("appcode", "stableposv5_h5-1");
            var response = HttpHelper.Get(url, param);
            LogHelper.Info(string.Format("qmt返回的数据{0}", response));
            dynamic content = JsonConvert.DeserializeObject(response.Result);
            // A success value other than "1" throws with the server's errorMsg; Fun does not catch
            // it, so the exception reaches Fun's caller.
            if (!"1".Equals(content.success.ToString()))
            {
                LogHelper.Info("qmt的接口系统异常了");
                throw new Exception(content.errorMsg.ToString());
            }
            string isValid = content.data.isvalid;
            string configurl = content.data.configurl;
            if ("0".Equals(isValid))
            {
                //没有权限，不进行配置
                LogHelper.Info("接口拒绝了下拉配置 将不进行处理 isValid:" + isValid);
            }
            // Only isvalid "1" downloads; "0" is only logged, and both it and any other value fall
            // through to return an empty string.
            if ("1".Equals(isValid))
            {
                LogHelper.Info("接口请求到了配置 进行处理 isValid:" + isValid + ",文件路径" + configurl);
                // Each download gets a fresh GUID-named .json file under the app's temp folder, so
                // repeated calls do not overwrite earlier files.
                string localfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", Guid.NewGuid().ToString() + ".json");
                GetInstance<DownloadUtils>().DownloadFile(configurl, localfile);
                return localfile;
            }
            return "";
        }

        #endregion

        #region 获取下载的配置文件
        private List<DeviceInstance> GetDownloadConfigJson(string path)
        {
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<List<DeviceInstance>>(File.ReadAllText(path));
            }
            return null;

        }
        #endregion
    }
}
