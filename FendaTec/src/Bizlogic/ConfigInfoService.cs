/*
 * Synchronizes POS configuration with a remote service through EvderiaManager. QueryConfigList
 * reads the remote list and UpdateConfig sends a JSON batch; both record the returned version of
 * each known configcode in RuntimeContext.Instance. The Upload methods load local
 * ConfigurationEntity or SkuRemarkEntity rows for the logged-in user's shop and branch, wrap them
 * as SaveConfigModel items, and pass the serialized batch to UpdateConfig. When UpdateConfig
 * returns a non-empty list, they copy the freshly stored RuntimeContext versions onto the local
 * rows, set uploadstate to "1", and save them back through ConfigManager or RemarkManager.
 * Failures are logged through LogHelper rather than thrown.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Common;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// Has no fields, so the Upload methods that create a new instance to call UpdateConfig behave
    /// the same as if they called it on this one.
    /// </summary>
    public class ConfigInfoService
    {
        /// <summary>
        /// Returns the configuration items from the remote query. It returns an empty list when the
        /// call fails, when the body lacks data.list, or when an exception occurs. deviceCode
        /// defaults to empty and is passed through unchanged.
        /// </summary>
        public List<ConfigDataItem> QueryConfigList(string configcode, string deviceCode = "")
        {
            try
            {
                CommonHttpResponse response = new EvderiaManager().QueryConfigList(configcode, deviceCode);
                if (response.IsSuccess)
                {
                    var root = JsonConvert.DeserializeObject<ConfigRoot>(response.Result);
                    if (root != null && root.data != null && root.data.list != null)
                    {
                        // Each matching configcode overwrites its RuntimeContext version, so if
                        // the list holds the same code twice, the last item wins. Items with other
                        // codes are returned but not recorded.
                        foreach (var item in root.data.list)
                        {
                            if (item.configcode == "device_setconfig")
                            {
                                RuntimeContext.Instance.DeviceVersion = item.version;
                            }
                            if (item.configcode == "bill_remark_setconfig")
                            {
                                RuntimeContext.Instance.BillRemarkVersion = item.version;
                            }
                            if (item.configcode == "pos_setconfig")
                            {
                                RuntimeContext.Instance.SettingsVersion = item.version;
                            }
                            if (item.configcode == "pos_theme_setconfigmg")
                            {
                                RuntimeContext.Instance.ThemeSettingsVersion = item.version;
                            }
                            if (item.configcode == "sku_remark_setconfig")
                            {
                                RuntimeContext.Instance.SingleProductRemarkVersion = item.version;
                            }
                        }
                        return root.data.list;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("QueryConfigList err", ex);
            }

            return new List<ConfigDataItem>();
        }
        /// <summary>
        /// Sends a batch and returns the server's resulting list; the configcode argument carries
        /// the serialized SaveConfigModel list built by the Upload methods. It returns an empty
        /// list when offline, when the response fails, when success is not "1", or on an exception,
        /// so callers treat an empty result as not uploaded.
        /// </summary>
        public List<ConfigData> UpdateConfig(string configcode)
        {
            try
            {
                // Only a NetworkStatus of exactly "1" counts as online. Any other value skips the
                // request and falls through to the empty list.
                if (RuntimeContext.Instance.NetworkStatus == "1")
                {

                    var saveconfigresponse = new EvderiaManager().SaveConfigList(configcode);
                    if (saveconfigresponse != null && saveconfigresponse.IsSuccess)
                    {
                        // The whole response is logged on success as well as on failure.
                        LogHelper.Info(JsonConvert.SerializeObject(saveconfigresponse), "UpdateConfig");
                        var saveconfigroot = JsonConvert.DeserializeObject<SaveConfigDataRoot>(saveconfigresponse.Result);
                        // success is compared as the string "1", not as a boolean.
                        if (saveconfigroot != null && saveconfigroot.success == "1" && saveconfigroot.data != null)
                        {
                            // The Upload methods read back the versions stored here to stamp their
                            // local rows, so this update has to happen before they mark rows as
                            // uploaded.
                            foreach (var item in saveconfigroot.data.list)
                            {
                                if (item.configcode == "device_setconfig")
                                {
                                    RuntimeContext.Instance.DeviceVersion = item.version;
                                }
                                if (item.configcode == "bill_remark_setconfig")
                                {
                                    RuntimeContext.Instance.BillRemarkVersion = item.version;
                                }
                                if (item.configcode == "pos_setconfig")
                                {
                                    RuntimeContext.Instance.SettingsVersion = item.version;
                                }
                                if (item.configcode == "pos_theme_setconfigmg")
                                {
                                    RuntimeContext.Instance.ThemeSettingsVersion = item.version;
                                }
                                if (item.configcode == "sku_remark_setconfig")
                                {
                                    RuntimeContext.Instance.SingleProductRemarkVersion = item.version;
                                }
                            }
                            return saveconfigroot.data.list;
                        }

                        // A successful HTTP response with an unusable body still yields an empty
                        // list, which callers handle the same way as a failed upload.
                        return new List<ConfigData>();
                    }
                    else
                    {
                        LogHelper.Error(JsonConvert.SerializeObject(saveconfigresponse), "UpdateConfig");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateConfig err", ex);
            }

            return new List<ConfigData>();
        }

        /// <summary>
        /// Uploads server settings and theme settings of the given types. Only the main POS
        /// uploads; other terminals return immediately.
        /// </summary>
        public void UploadConfig(List<string> types)
        {
            try
            {
                if (!RuntimeContext.Instance.IsMainPos)
                {
                    return;
                }
                ConfigManager configManager = new ConfigManager();

                List<ConfigurationEntity> infos = new List<ConfigurationEntity>();
                // Rows for the user's branch are preferred. If none exist, the query is repeated
                // with an empty branchcode to pick up shop-level rows.
                infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                    LoginUserManager.Instance.UserEntity.branchcode);
                if (infos == null || infos.Count <= 0)
                {
                    infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                        "");
                }

                if (infos != null && infos.Count > 0)
                {
                    List<SaveConfigModel> paramList = new List<SaveConfigModel>();
                    foreach (var config in infos)
                    {
                        // type is stored as a string, so the enum is compared through the text of
                        // its integer value.
                        if (config.type == ((int)CONFIGURATION_TYPES.SERVER).ToString())
                        {
                            SaveConfigModel paramModel = new SaveConfigModel();
                            paramModel.configcode = "pos_setconfig";
                            // Settings are sent with rangetype "3" and the current
                            // SettingsVersion, while the theme entry below uses rangetype "4".
                            paramModel.rangetype = "3";
                            paramModel.devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
                            paramModel.configvalue = config.configuration;
                            paramModel.version = RuntimeContext.Instance.SettingsVersion;
                            paramModel.extraparam = "";
                            paramList.Add(paramModel);
                        }
                        else if (config.type == ((int)CONFIGURATION_TYPES.SERVER_THEME).ToString())
                        {
                            // A theme row is sent only when both its shopcode and branchcode equal
                            // the logged-in user's. After the shop-level fallback above, a row
                            // with an empty branchcode is skipped unless the user's branchcode is
                            // also empty.
                            if (config.shopcode == LoginUserManager.Instance.UserEntity.shopcode && config.branchcode == LoginUserManager.Instance.UserEntity.branchcode)
                            {
                                SaveConfigModel paramModel = new SaveConfigModel();

                                paramModel.configcode = "pos_theme_setconfigmg";
                                paramModel.rangetype = "4";
                                paramModel.devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
                                paramModel.configvalue = config.configuration;
                                paramModel.version = RuntimeContext.Instance.ThemeSettingsVersion;
                                paramModel.extraparam = "";
                                paramList.Add(paramModel);
                            }
                        }
                    }

                    // If no row qualified, paramList serializes to an empty JSON array, and that
                    // array is still passed on.
                    var newConfs = new ConfigInfoService().UpdateConfig(JsonConvert.SerializeObject(paramList));

                    // Local rows are marked only after a non-empty reply. By then UpdateConfig has
                    // already refreshed the versions copied below.
                    if (newConfs != null && newConfs.Count > 0)
                    {
                        foreach (var config in infos)
                        {
                            if (config.type == ((int)CONFIGURATION_TYPES.SERVER).ToString())
                            {
                                config.version = RuntimeContext.Instance.SettingsVersion;
                                config.uploadstate = "1";
                            }

                            if (config.type == ((int)CONFIGURATION_TYPES.SERVER_THEME).ToString())
                            {
                                config.version = RuntimeContext.Instance.ThemeSettingsVersion;
                                config.uploadstate = "1";
                            }
                        }

                        // Rows are saved only on this success path, so after a failed upload they
                        // keep their earlier uploadstate and version in storage.
                        configManager.SaveOrUpdateList(infos);
                    }
                }


            }
            catch (Exception ex)
            {
                LogHelper.Error("UploadConfig err", ex);
            }
        }

        /// <summary>
        /// Uploads DEVICE configuration rows as device_setconfig. It has no main-POS check and uses
        /// the same branch-then-shop lookup as UploadConfig.
        /// </summary>
        public void UploadDeviceConfig()
        {
            try
            {
                ConfigManager configManager = new ConfigManager();
                List<string> types = new List<string>();
                types.Add(((int)CONFIGURATION_TYPES.DEVICE).ToString());

                List<ConfigurationEntity> infos = new List<ConfigurationEntity>();
                infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                    LoginUserManager.Instance.UserEntity.branchcode);
                if (infos == null || infos.Count <= 0)
                {
                    infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                        "");
                }

                if (infos != null && infos.Count > 0)
                {
                    List<SaveConfigModel> paramList = new List<SaveConfigModel>();
                    // Every row found becomes its own entry, all with the same configcode and the
                    // current DeviceVersion.
                    foreach (var config in infos)
                    {
                        SaveConfigModel paramModel = new SaveConfigModel();

                        paramModel.configcode = "device_setconfig";
                        paramModel.rangetype = "4";
                        paramModel.devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
                        paramModel.configvalue = config.configuration;
                        paramModel.version = RuntimeContext.Instance.DeviceVersion;
                        paramModel.extraparam = "";
                        paramList.Add(paramModel);
                    }

                    var newConfs = new ConfigInfoService().UpdateConfig(JsonConvert.SerializeObject(paramList));

                    if (newConfs != null && newConfs.Count > 0)
                    {
                        foreach (var config in infos)
                        {
                            config.version = RuntimeContext.Instance.DeviceVersion;
                            config.uploadstate = "1";
                        }

                    }
                    // Runs whether or not the upload succeeded. After a failure, the rows are
                    // written back with their version and uploadstate unchanged.
                    configManager.SaveOrUpdateList(infos);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UploadConfig err", ex);
            }
        }

        /// <summary>
        /// Follows the same flow as UploadDeviceConfig for REMARK rows, which are sent as
        /// bill_remark_setconfig with BillRemarkVersion.
        /// </summary>
        public void UploadRemarksConfig()
        {
            try
            {
                ConfigManager configManager = new ConfigManager();
                List<string> types = new List<string>();
                types.Add(((int)CONFIGURATION_TYPES.REMARK).ToString());

                List<ConfigurationEntity> infos = new List<ConfigurationEntity>();
                infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                    LoginUserManager.Instance.UserEntity.branchcode);
                if (infos == null || infos.Count <= 0)
                {
                    infos = configManager.GetConfigurationsInfo(types, LoginUserManager.Instance.UserEntity.shopcode,
                        "");
                }

                if (infos != null && infos.Count > 0)
                {
                    List<SaveConfigModel> paramList = new List<SaveConfigModel>();
                    foreach (var config in infos)
                    {
                        SaveConfigModel paramModel = new SaveConfigModel();

                        paramModel.configcode = "bill_remark_setconfig";
                        paramModel.rangetype = "4";
                        paramModel.devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
                        paramModel.configvalue = config.configuration;
                        paramModel.version = RuntimeContext.Instance.BillRemarkVersion;
                        paramModel.extraparam = "";
                        paramList.Add(paramModel);
                    }

                    var newConfs = new ConfigInfoService().UpdateConfig(JsonConvert.SerializeObject(paramList));

                    if (newConfs != null && newConfs.Count > 0)
                    {
                        foreach (var config in infos)
                        {
                            config.version = RuntimeContext.Instance.BillRemarkVersion;
                            config.uploadstate = "1";
                        }

                    }
                    configManager.SaveOrUpdateList(infos);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("UploadConfig err", ex);
            }
        }

        /// <summary>
        /// Uploads every SKU remark of the user's shop and branch as a single sku_remark_setconfig
        /// entry whose configvalue is the JSON of the whole remark list.
        /// </summary>
        public void UploadSingleProductRemarksConfig()
        {
            try
            {
                RemarkManager remarkManager=new RemarkManager();
                List<SkuRemarkEntity> localSkuRemarks=remarkManager.RemarkLoad(LoginUserManager.Instance.UserEntity.shopcode,
                    LoginUserManager.Instance.UserEntity.branchcode);
                List<SaveConfigModel> paramList = new List<SaveConfigModel>();
                
                // Unlike the other uploads, one model carries every remark, so a single server
                // version covers them all.
                SaveConfigModel paramModel = new SaveConfigModel();

                if (localSkuRemarks != null && localSkuRemarks.Count > 0)
                {
                    paramModel.configvalue =JsonConvert.SerializeObject(localSkuRemarks);
                }
                else
                {
                    paramModel.configvalue = JsonConvert.SerializeObject(new List<SkuRemarkEntity>());
                }

                paramModel.configcode = "sku_remark_setconfig";
                paramModel.rangetype = "4";
                paramModel.devicecode = EnvironmentCache.Instance.DeviceUniqueCode;
                paramModel.configvalue = JsonConvert.SerializeObject(localSkuRemarks);
                paramModel.version = RuntimeContext.Instance.SingleProductRemarkVersion;
                paramModel.extraparam = "";
                paramList.Add(paramModel);
                var newConfs = new ConfigInfoService().UpdateConfig(JsonConvert.SerializeObject(paramList));

                if (newConfs != null && newConfs.Count > 0)
                {
                    // Each remark gets the version the server just returned, plus the user's shop
                    // and branch codes, before saving.
                    foreach (var config in localSkuRemarks)
                    {
                        config.version = RuntimeContext.Instance.SingleProductRemarkVersion ;
                        config.uploadstate = "1";
                        config.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                        config.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    }
                }
                // Saving runs on both outcomes. Without a successful reply, the remarks are
                // written back as they were loaded.
                remarkManager.SaveChangeList(localSkuRemarks);
            }
            catch (Exception ex)
            {
                LogHelper.Error("UploadConfig err", ex);
            }
        }
    }
}
