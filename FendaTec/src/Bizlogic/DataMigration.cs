/*
 * Moves configuration from older storage into configuration records keyed by shop and, for themes
 * and bill remarks, by branch, and separately merges an imported device list into each shop's
 * device configuration. MigrationConfig builds range codes from the known users and runs seven
 * migration steps in a fixed order. Each step keeps a completion flag in the config-info store, so
 * a step that has finished is skipped on later calls and one that failed is retried.
 * MigrationDeviceAndBarcode normalises incoming devices, registers the barcode styles they need,
 * and only then merges the devices, because the devices refer to those styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FendaTec.Common;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Dao.DbManagers;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Enums;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// Holds no fields: every method creates the managers it needs, so calls share no in-memory
    /// state. They do share the stored configuration records and
    /// LoginUserManager.Instance.UserEntity, whose branchcode is read by several methods.
    /// </summary>
    public class DataMigration
    {
        /// <summary>
        /// 商铺隔离配置迁移
        /// </summary>
        public void MigrationConfig()
        {
            // The outer try catches failures outside the step methods, such as loading users,
            // reading a flag or saving one. An exception there stops every later step in this
            // call. Each step method catches its own errors and returns false instead.
            try
            {
                //获取用户配置信息
                UserEntityManager userEntityManager = new UserEntityManager();
                // Every range code below is built from these users, so an empty user list gives
                // empty range lists and each step has nothing to migrate.
                List<UserEntity> lstUser = userEntityManager.GetUsers();
                // The key becomes the last segment of every range code. Its underscores do not
                // matter, because only the segments at index 2 and 3 are read after splitting.
                string key = RegHelper.GetKey2(false);

                //商户+门店 list
                List<string> lstRange = lstUser.Select(i => $"default_{i.servercode}_{i.shopcode}_{key}").Distinct().ToList();
                //商户+门店+机构 list
                List<string> lstBranchRange = lstUser.Select(i => $"default_{i.servercode}_{i.shopcode}_{i.branchcode}_{key}").Distinct().ToList();

                // Each of the seven blocks below follows one pattern. Read a flag by name,
                // creating an empty entity if none exists. Skip the step when the flag value is
                // already "1". Otherwise set the key, run the step, and store "1" on success or
                // "0" on failure. Because a stored "0" is not "1", a failed step is tried again on
                // the next call.
                ConfigInfoManager configInfoManager = new ConfigInfoManager();
                //本地设备配置迁移
                var configEntity = configInfoManager.GetConfigurations("MigrationDevice") ?? new ConfigInfoEntity();
                // A missing flag entity has a null value, which is not "1", so a step runs the
                // first time it is seen.
                if (!"1".Equals(configEntity.value))
                {
                    // The key is set even when the entity came from storage, so a newly created
                    // entity is saved under the right name.
                    configEntity.key = "MigrationDevice";
                    if (MigrationDevice(lstRange))
                    {
                        configEntity.value = "1";
                    }
                    else
                    {
                        configEntity.value = "0";
                    }
                    // The flag is saved even after a failure, so the "0" records that the step was
                    // attempted.
                    configInfoManager.SaveOrUpdate(configEntity);
                }

                //条码格式配置迁移
                var configBarcodeEntity = configInfoManager.GetConfigurations("MigrationBarcodes") ?? new ConfigInfoEntity();
                if (!"1".Equals(configBarcodeEntity.value))
                {
                    configBarcodeEntity.key = "MigrationBarcodes";
                    // The shop-level range list is passed here; only the theme and bill-remark
                    // steps use the branch-level list.
                    if (MigrationBarcodes(lstRange))
                    {
                        configBarcodeEntity.value = "1";
                    }
                    else
                    {
                        configBarcodeEntity.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configBarcodeEntity);
                }

                //打印机配置迁移
                var configPrintModelEntity = configInfoManager.GetConfigurations("MigrationPrinterModels") ?? new ConfigInfoEntity();
                if (!"1".Equals(configPrintModelEntity.value))
                {
                    configPrintModelEntity.key = "MigrationPrinterModels";
                    if (MigrationPrinterModels(lstRange))
                    {
                        configPrintModelEntity.value = "1";
                    }
                    else
                    {
                        configPrintModelEntity.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configPrintModelEntity);
                }

                //设备集成化配置
                var configDeviceConfig = configInfoManager.GetConfigurations("MigrationDeviceConfig") ?? new ConfigInfoEntity();
                if (!"1".Equals(configDeviceConfig.value))
                {
                    configDeviceConfig.key = "MigrationDeviceConfig";
                    if (MigrationDeviceConfig(lstRange))
                    {
                        configDeviceConfig.value = "1";
                    }
                    else
                    {
                        configDeviceConfig.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configDeviceConfig);
                }

                //通用设置、快捷键配置
                var configSetting = configInfoManager.GetConfigurations("MigrationSettings") ?? new ConfigInfoEntity();
                if (!"1".Equals(configSetting.value))
                {
                    configSetting.key = "MigrationSettings";
                    if (MigrationSettings(lstRange))
                    {
                        configSetting.value = "1";
                    }
                    else
                    {
                        configSetting.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configSetting);
                }

                //主题配置
                var configTheme = configInfoManager.GetConfigurations("MigrationThemeSettings") ?? new ConfigInfoEntity();
                if (!"1".Equals(configTheme.value))
                {
                    configTheme.key = "MigrationThemeSettings";
                    // Theme and bill-remark records are per branch, so they get range codes that
                    // include a branch segment at index 3.
                    if (MigrationThemeSettings(lstBranchRange))
                    {
                        configTheme.value = "1";
                    }
                    else
                    {
                        configTheme.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configTheme);
                }

                //小票备注配置
                var configBillRemarks = configInfoManager.GetConfigurations("MigrationBillRemarks") ?? new ConfigInfoEntity();
                if (!"1".Equals(configBillRemarks.value))
                {
                    configBillRemarks.key = "MigrationBillRemarks";
                    if (MigrationBillRemarks(lstBranchRange))
                    {
                        configBillRemarks.value = "1";
                    }
                    else
                    {
                        configBillRemarks.value = "0";
                    }
                    configInfoManager.SaveOrUpdate(configBillRemarks);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Flags saved before the exception stay saved, and the
                // remaining steps are left for the next call.
                LogHelper.Error("MigrationConfig err", ex);
            }
        }

        /// <summary>
        /// 本地设备配置迁移
        /// </summary>
        /// <param name="rangecodes"></param>
        /// <returns></returns>
        private bool MigrationDevice(List<string> rangecodes)
        {
            // Returns true when nothing needed migrating, for example when the device file does
            // not exist. The caller then stores flag "1" and never checks the file again.
            try
            {
                ConfigManager configManager = new ConfigManager();
                // Ignoring null values keeps unset device properties out of the stored JSON.
                JsonSerializerSettings js = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // The old device file holds a JSON object that maps each range code to a list of
                // devices.
                if (File.Exists(DeviceContext.Instance.DeviceFilePath))
                {
                    string strData = string.Empty;
                    using (StreamReader sr = File.OpenText(DeviceContext.Instance.DeviceFilePath))
                    {
                        strData = sr.ReadToEnd();
                    }
                    // A file containing "null" deserialises to null, which is replaced by an empty
                    // dictionary so no range code matches.
                    var _DeviceDic = JsonConvert.DeserializeObject<Dictionary<string, List<DeviceInstance>>>(strData) ?? new Dictionary<string, List<DeviceInstance>>();
                    rangecodes.ForEach(i =>
                    {
                        // Assumes the format default_servercode_shopcode_key with no underscore in
                        // the server or shop code. For "default_S1_001_K", range[2] is "001".
                        string[] range = i.Split('_');
                        if (_DeviceDic.ContainsKey(i))
                        {
                            var configEntity = new ConfigurationEntity();
                            // The lookup uses the shop code from the range code together with the
                            // logged-in user's branch code. If no user is logged in, the resulting
                            // exception is caught below and the step reports failure.
                            configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.Device).ToString(), range[2], LoginUserManager.Instance.UserEntity.branchcode);
                            // An existing record is never overwritten, so a rerun after a partial
                            // failure only fills in the shops that are still missing.
                            if (configEntity == null)
                            {
                                // Devices are re-keyed by guid. Two devices with the same guid
                                // make ToDictionary throw, which fails the whole step.
                                Dictionary<string, DeviceInstance> configuration = _DeviceDic[i].ToDictionary(de => de.guid);
                                configEntity = new ConfigurationEntity()
                                {
                                    id = 0,
                                    shopcode = range[2],
                                    rangecode = i,
                                    configuration = JsonConvert.SerializeObject(configuration, Formatting.None, js),
                                    type = ((int)ConfigTypeEnums.Device).ToString(),
                                    branchcode = LoginUserManager.Instance.UserEntity.branchcode
                                };
                                configManager.SaveOrUpdate(configEntity);
                            }
                        }
                    });
                }
                // Returns true whether or not any range code matched the old data.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationDevice err", ex);
            }
            return false;
        }

        /// <summary>
        /// 条码格式配置迁移
        /// </summary>
        /// <param name="rangecodes"></param>
        /// <returns></returns>
        private bool MigrationBarcodes(List<string> rangecodes)
        {
            // Copies barcode styles stored under each full range code into the shop's own range,
            // using AddBarcodes to skip styles the shop already has.
            try
            {
                BarcodeStyleManager barcodeManager = new BarcodeStyleManager();
                rangecodes.ForEach(i =>
                {
                    var barcodes = new List<BarcodeStyleEntity>();
                    var codes = i.Split('_');
                    // The old styles are read by the full range code. After this step they are
                    // stored under only the shop code, codes[2].
                    var items = barcodeManager.GetBarcodeStyles(i);
                    items.ForEach(barcode =>
                    {
                        // AddBarcodes sets rangecode again to the same shop code, so this
                        // assignment and that one agree.
                        barcode.rangecode = codes[2];
                        // uid is reset to 0 before the entity is inserted, so an old identifier is
                        // not carried into the new rows.
                        barcode.uid = 0;
                        barcodes.Add(barcode);
                    });
                    AddBarcodes(barcodes, codes[2]);
                });
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationBarcodes err", ex);
            }
            return false;
        }

        /// <summary>
        /// 打印机配置迁移
        /// </summary>
        /// <param name="rangecodes"></param>
        /// <returns></returns>
        private bool MigrationPrinterModels(List<string> rangecodes)
        {
            // Unlike the barcode step, models are inserted without checking for existing ones. The
            // stored flag is what keeps a successful run from repeating.
            try
            {
                NewPrintModelManager newPrintModelManager = new NewPrintModelManager();
                rangecodes.ForEach(rangecode =>
                {
                    // A separate manager is built for each range code, so each one reads the
                    // models stored under that range code.
                    PrinterModelsManager printerModelsManager = new PrinterModelsManager(rangecode);
                    List<PrinterModel> printerModels = printerModelsManager.SearchModel(string.Empty, string.Empty);
                    string[] codes = rangecode.Split('_');
                    printerModels.ForEach(model =>
                    {
                        // The model keeps only the shop code as its range, the same as barcode
                        // styles.
                        model.rangecode = codes[2];
                        model.uid = 0;
                        newPrintModelManager.InsertModel(model);
                    });
                });
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationPrinterModels err", ex);
            }
            return false;
        }


        /// <summary>
        /// 设备集成化配置
        /// </summary>
        private bool MigrationDeviceConfig(List<string> rangecodes)
        {
            // Reads one stored JSON object mapping range codes to device-config lists, and creates
            // one DeviceConfig record per matching shop that has none yet.
            try
            {
                ConfigManager configManager = new ConfigManager();
                ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
                string strConfig = configInfoEntityManager.GetConfig("device_configinfomg");
                // An empty or missing stored value counts as nothing to migrate and returns true.
                if (!string.IsNullOrEmpty(strConfig))
                {
                    var _DeviceConfig = JsonConvert.DeserializeObject<Dictionary<string, List<DeviceConfigEntity>>>(strConfig) ?? new Dictionary<string, List<DeviceConfigEntity>>();
                    rangecodes.ForEach(rangecode =>
                    {
                        string[] range = rangecode.Split('_');
                        if (_DeviceConfig.ContainsKey(rangecode))
                        {
                            var configEntity = new ConfigurationEntity();
                            // Same idempotence rule as device migration: the shop and the
                            // logged-in user's branch are looked up, and a record is created only
                            // if none exists.
                            configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.DeviceConfig).ToString(), range[2], LoginUserManager.Instance.UserEntity.branchcode);
                            if (configEntity == null)
                            {
                                // The list is stored as a JSON array. Unlike the device record it
                                // is not re-keyed and uses default serializer settings, so null
                                // values are written.
                                var deviceconfig = _DeviceConfig[rangecode];
                                configEntity = new ConfigurationEntity()
                                {
                                    id = 0,
                                    shopcode = range[2],
                                    rangecode = rangecode,
                                    type = ((int)ConfigTypeEnums.DeviceConfig).ToString(),
                                    configuration = JsonConvert.SerializeObject(deviceconfig),
                                    branchcode = LoginUserManager.Instance.UserEntity.branchcode
                                };
                                configManager.SaveOrUpdate(configEntity);
                            }
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationDeviceConfig err", ex);
            }
            return false;
        }

        /// <summary>
        /// 快捷键、通用、功能配置
        /// </summary>
        private bool MigrationSettings(List<string> rangecodes)
        {
            // Turns each range code's settings object into one Settings record that holds four
            // groups of entries, each group keyed by configcode.
            try
            {
                ConfigManager configManager = new ConfigManager();
                ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
                string strConfig = configInfoEntityManager.GetConfig("setconfigmg");
                if (!string.IsNullOrEmpty(strConfig))
                {
                    // Each value is a SettingsEntity with shortcutkey, common, payment and message
                    // lists.
                    var _SettingDic = JsonConvert.DeserializeObject<Dictionary<string, SettingsEntity>>(strConfig) ?? new Dictionary<string, SettingsEntity>();
                    rangecodes.ForEach(rangecode =>
                    {
                        string[] range = rangecode.Split('_');
                        if (_SettingDic.ContainsKey(rangecode))
                        {
                            var configEntity = new ConfigurationEntity();
                            configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.Settings).ToString(), range[2], LoginUserManager.Instance.UserEntity.branchcode);
                            if (configEntity == null)
                            {
                                Dictionary<string, Dictionary<string, ConfigCenterEntity>> configuration = new Dictionary<string, Dictionary<string, ConfigCenterEntity>>();
                                // A null list or a repeated configcode in any of the four lists
                                // makes ToDictionary throw. The step then fails and is retried on
                                // the next MigrationConfig call.
                                var shortcutkey = _SettingDic[rangecode].shortcutkey.ToDictionary(i => i.configcode);
                                var common = _SettingDic[rangecode].common.ToDictionary(i => i.configcode);
                                var payment = _SettingDic[rangecode].payment.ToDictionary(i => i.configcode);
                                var message = _SettingDic[rangecode].message.ToDictionary(i => i.configcode);
                                // The group keys are the enum type names, so renaming one of those
                                // enums changes the keys in the stored JSON.
                                configuration.Add(typeof(ShortcutKeyCodeEnums).Name, shortcutkey);
                                configuration.Add(typeof(CommonCodeEnums).Name, common);
                                configuration.Add(typeof(MessageFlagEnums).Name, message);
                                configuration.Add(typeof(PaymentCodeEnums).Name, payment);
                                configEntity = new ConfigurationEntity()
                                {
                                    id = 0,
                                    shopcode = range[2],
                                    rangecode = rangecode,
                                    type = ((int)ConfigTypeEnums.Settings).ToString(),
                                    configuration = JsonConvert.SerializeObject(configuration),
                                    branchcode = LoginUserManager.Instance.UserEntity.branchcode
                                };
                                configManager.SaveOrUpdate(configEntity);
                            }
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationSettings err", ex);
            }
            return false;
        }

        /// <summary>
        /// 主题配置
        /// </summary>
        private bool MigrationThemeSettings(List<string> rangecodes)
        {
            // Theme data is per branch: the range codes here carry the branch code at index 3.
            try
            {
                ConfigManager configManager = new ConfigManager();
                ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
                string strConfig = configInfoEntityManager.GetConfig("theme_setconfigmg");
                if (!string.IsNullOrEmpty(strConfig))
                {
                    var _ThemeSettingDic = JsonConvert.DeserializeObject<Dictionary<string, List<ConfigCenterEntity>>>(strConfig) ?? new Dictionary<string, List<ConfigCenterEntity>>();
                    rangecodes.ForEach(rangecode =>
                    {
                        string[] range = rangecode.Split('_');
                        if (_ThemeSettingDic.ContainsKey(rangecode))
                        {
                            // The branch code comes from the range code, not from the logged-in
                            // user. For "default_S1_001_B2_K", this queries shop "001" and branch
                            // "B2".
                            var configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.Theme).ToString(), range[2], range[3]);
                            if (configEntity == null)
                            {
                                // Entries are keyed by configcode. A repeated code throws and
                                // fails the step.
                                Dictionary<string, ConfigCenterEntity> theme = _ThemeSettingDic[rangecode].ToDictionary(i => i.configcode);
                                // id is not set here, unlike the shop-level records, so it keeps
                                // the entity's default.
                                configEntity = new ConfigurationEntity()
                                {
                                    shopcode = range[2],
                                    branchcode = range[3],
                                    rangecode = rangecode,
                                    type = ((int)ConfigTypeEnums.Theme).ToString(),
                                    configuration = JsonConvert.SerializeObject(theme),
                                };
                                configManager.SaveOrUpdate(configEntity);
                            }
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationThemeSettings err", ex);
            }
            return false;
        }

        /// <summary>
        /// 小票备注配置
        /// </summary>
        private bool MigrationBillRemarks(List<string> rangecodes)
        {
            // Follows the same per-branch pattern as the theme step, reading bill remarks from
            // their own stored key.
            try
            {
                ConfigManager configManager = new ConfigManager();
                ConfigInfoEntityManager configInfoEntityManager = new ConfigInfoEntityManager();
                string strConfig = configInfoEntityManager.GetConfig("billramarksmg");
                if (!string.IsNullOrEmpty(strConfig))
                {
                    var _BillRemarksDic = JsonConvert.DeserializeObject<Dictionary<string, List<BillRemarkEntity>>>(strConfig) ?? new Dictionary<string, List<BillRemarkEntity>>();
                    rangecodes.ForEach(rangecode =>
                    {
                        string[] range = rangecode.Split('_');
                        if (_BillRemarksDic.ContainsKey(rangecode))
                        {
                            var configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.BillRemarks).ToString(), range[2], range[3]);
                            if (configEntity == null)
                            {
                                // Remarks are keyed by guid, and a repeated guid fails the step.
                                // The variable name is shared with the theme step, but it holds
                                // bill remarks.
                                Dictionary<string, BillRemarkEntity> theme = _BillRemarksDic[rangecode].ToDictionary(i => i.guid);
                                configEntity = new ConfigurationEntity()
                                {
                                    shopcode = range[2],
                                    branchcode = range[3],
                                    rangecode = rangecode,
                                    type = ((int)ConfigTypeEnums.BillRemarks).ToString(),
                                    configuration = JsonConvert.SerializeObject(theme),
                                };
                                configManager.SaveOrUpdate(configEntity);
                            }
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("MigrationBillRemarks err", ex);
            }
            return false;
        }

        /// <summary>
        /// Normalises field values of the incoming devices by device type, then adds the barcode
        /// styles needed by devicetype "4" devices to every listed shop, and finally merges the
        /// devices into every listed shop's device record. The styles are added before the devices.
        /// </summary>
        public void MigrationDeviceAndBarcode(List<string> shopcodes, List<DeviceInstance> lst)
        {
            // For devices with linktype "0", every '&' in the name is replaced with '_'.
            lst.FindAll(i => i.linktype == "0").ForEach(i => i.devicename = i.devicename.Replace('&', '_'));
            // devicetype "3" devices get fixed linktype, weightmode and stabletime values, and one
            // brand value is renamed.
            lst.FindAll(i => i.devicetype == "3").ForEach(i =>
            {
                if ("privenia".Equals(i.brand))
                {
                    i.brand = "Quanotra";
                }
                i.linktype = "2";
                i.weightmode = "0";
                i.stabletime = "500";
                // Only the exact value "Two" maps to "2". Any other value, including null, becomes
                // "1".
                if ("Two".Equals(i.stopbite))
                {
                    i.stopbite = "2";
                }
                else
                {
                    i.stopbite = "1";
                }
            });
            // Types "0", "1" and "2" with an empty brand or the one listed literal get "DEFAULT".
            // Other brands are kept.
            lst.FindAll(i => i.devicetype == "0" || i.devicetype == "1" || i.devicetype == "2")
                .ForEach(i =>
                {
                    if (string.IsNullOrEmpty(i.brand) || "通用".Equals(i.brand))
                    {
                        i.brand = "DEFAULT";
                    }
                });
            // devicetype "5" brands are mapped from two known values. Any other value, including
            // null, falls back to the last mapping.
            lst.FindAll(i => i.devicetype == "5").ForEach(i =>
            {
                if ("天迈提".Equals(i.brand))
                    i.brand = "TIANMAITI";
                else if ("102P".Equals(i.brand))
                    i.brand = "P_102";
                else
                    i.brand = "DJ_T25C";
            });
            // Remaps the barcode style of every devicetype "4" device by brand. The result is used
            // only to collect the styles.
            var _Dev = lst.FindAll(i => i.devicetype == "4").Select(i => EditBarcodestyle(i)).ToList();
            // Distinct device styles are merged with the old style set by GetAllBarcodeStyle. Each
            // resulting style string is then turned into a BarcodeStyleEntity by BarcodeResolver.
            var barcodes = GetAllBarcodeStyle(_Dev.Select(i => i.barcodestyle).Distinct().ToList()).Select(i => BarcodeResolver.GetBarcodeStyle("条码格式", i)).ToList();
            AddBarcodeStyle(shopcodes, barcodes);
            AddDevice(shopcodes, lst);
        }

        /// <summary>
        /// For each shop, either merges the devices into the existing Device record or creates a
        /// new record from them. Each shop has its own try, so a failure for one shop is logged and
        /// the next shop is still processed.
        /// </summary>
        private void AddDevice(List<string> shopcodes, List<DeviceInstance> devices)
        {
            JsonSerializerSettings js = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            shopcodes.ForEach(shopcode =>
            {
                try
                {
                    ConfigManager configManager = new ConfigManager();
                    ConfigurationEntity configEntity = new ConfigurationEntity();
                    // The record is looked up by shop and by the logged-in user's branch, and that
                    // same branch is written back on save.
                    configEntity = configManager.QueryConfiguration(((int)ConfigTypeEnums.Device).ToString(), shopcode, LoginUserManager.Instance.UserEntity.branchcode);
                    if (configEntity != null)
                    {
                        // A stored configuration of "null" gives a null dictionary. The
                        // ContainsKey call then throws, and the error is caught for this shop.
                        var _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(configEntity.configuration);
                        devices.ForEach(i =>
                        {
                            // A device whose guid is already used in this shop gets a fresh guid,
                            // so it is added as a new entry instead of colliding.
                            if (_DeviceInfoDic.ContainsKey(i.guid))
                            {
                                i.guid = Guid.NewGuid().ToString();
                            }
                            // CheckDevice is run against the devices already in the dictionary,
                            // including ones added earlier in this loop. A second conflicting
                            // device from the same batch is therefore rejected and logged.
                            if (CheckDevice(_DeviceInfoDic.Values.ToList(), i) == 1)
                            {
                                // Only devicetype "4" devices whose style is not one of the old
                                // styles are remapped. A style that is already known is kept.
                                if ("4".Equals(i.devicetype) && !GetAllOldBarcodeStyle().Contains(i.barcodestyle))
                                {
                                    i = EditBarcodestyle(i);
                                }
                                _DeviceInfoDic.Add(i.guid, i);
                            }
                            else
                            {
                                LogHelper.Info("DataCompatible AddDevice CheckDevice:" + JsonConvert.SerializeObject(i));
                            }
                        });

                        // Null-value handling applies only to this merge path. The new-record path
                        // below serialises with default settings.
                        configEntity.configuration = JsonConvert.SerializeObject(_DeviceInfoDic, Formatting.None, js);
                    }
                    else
                    {
                        // With no existing record, every device is stored without CheckDevice. A
                        // repeated guid makes ToDictionary throw, and the error is caught for this
                        // shop only.
                        Dictionary<string, DeviceInstance> configuration = devices.ToDictionary(de => de.guid);
                        configEntity = new ConfigurationEntity()
                        {
                            id = 0,
                            shopcode = shopcode,
                            type = ((int)ConfigTypeEnums.Device).ToString(),
                            configuration = JsonConvert.SerializeObject(configuration),
                        };
                    }
                    configEntity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    configManager.SaveOrUpdate(configEntity);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("DataCompatible AddDevice err shopcode " + shopcode, ex);
                }
            });
        }

        /// <summary>
        /// Returns 1 if the device may be added, -1 if its type has reached the count limit, and 0
        /// if it conflicts with an existing device. Only 1 is accepted by AddDevice.
        /// </summary>
        private int CheckDevice(List<DeviceInstance> list, DeviceInstance device)
        {
            if (!string.IsNullOrEmpty(device.guid))
            {
                // Removes the entry with the same guid, so a device never conflicts with itself.
                list = list.Where(it => it.guid != device.guid).ToList();
            }
            int maxCount = list.Count(i => i.devicetype == device.devicetype);
            // A negative limit means no limit. With a limit of 2 and two devices of this type
            // already present, the result is -1.
            int type_maxCount = DeviceContext.Instance.GetMaxCountByType(device.devicetype);
            if (type_maxCount >= 0 && maxCount >= type_maxCount)
            {
                return -1;
            }

            // devicetype must be a numeric string. Anything else makes int.Parse throw.
            switch ((DeviceEnums)int.Parse(device.devicetype))
            {
                case DeviceEnums.ElectronicScale:
                case DeviceEnums.Display:
                    // When the port is empty no filter is applied, so any other remaining device
                    // counts as a conflict.
                    if (!string.IsNullOrEmpty(device.port))
                    {
                        list = list.Where(it => it.port == device.port).ToList();
                    }
                    break;
                case DeviceEnums.BarcodeScale:
                    if (!string.IsNullOrEmpty(device.ipaddress))
                    {
                        list = list.Where(it => it.ipaddress == device.ipaddress).ToList();
                    }
                    break;
                case DeviceEnums.TicketPrinter:
                case DeviceEnums.LabelPrinter:
                case DeviceEnums.PricePrinter:
                case DeviceEnums.triplicate:
                    // Holds the type codes used for the exclusion below.
                    List<string> type = new List<string> { "0", "1", "2", "8" };
                    // linktype must parse as an integer. For linktype 1, a conflict is another
                    // device of any type with the same name.
                    if (int.Parse(device.linktype) == 1)
                    {
                        list = list.Where(it => it.devicename == device.devicename).ToList();
                    }
                    else
                    {
                        // Example: for devicetype "1", the list becomes {"0","2","8"}. Devices of
                        // those types are then ignored, and the rest are narrowed by name, port
                        // and IP address when those are set.
                        type.Remove(device.devicetype);
                        list = list.Where(it => !type.Contains(it.devicetype)).ToList();
                        if (!string.IsNullOrEmpty(device.devicename))
                        {
                            list = list.Where(it => it.devicename == device.devicename).ToList();
                        }
                        if (!string.IsNullOrEmpty(device.port))
                        {
                            list = list.Where(it => it.port == device.port).ToList();
                        }
                        if (!string.IsNullOrEmpty(device.ipaddress))
                        {
                            list = list.Where(it => it.ipaddress == device.ipaddress).ToList();
                        }
                    }
                    break;
                case DeviceEnums.VehicleIdentify:
                    if (!string.IsNullOrEmpty(device.ipaddress))
                    {
                        list = list.Where(it => it.ipaddress == device.ipaddress).ToList();
                    }
                    break;
                default:
                    // Types not listed above skip the conflict checks and return 1, after the
                    // count check has already passed.
                    return 1;
            }

            // Any device left after the filters shares the identifying value and counts as a
            // conflict.
            return list.Count > 0 ? 0 : 1;
        }

        private void AddBarcodeStyle(List<string> shopcodes, List<BarcodeStyleEntity> barcodes)
        {
            shopcodes.ForEach(shopcode =>
            {
                AddBarcodes(barcodes, shopcode);
            });
        }

        /// <summary>
        /// Inserts each given style into range code that range does not already have, matching on
        /// the style string. The existing styles are read once, before any insert.
        /// </summary>
        private void AddBarcodes(List<BarcodeStyleEntity> barcodes, string code)
        {
            BarcodeManager barcodeManager = new BarcodeManager();
            List<BarcodeStyleEntity> barcodeStyleList = barcodeManager.GetBarcodeStyles(code);
            barcodes.ForEach(b =>
            {
                if (!barcodeStyleList.Select(i => i.style).Contains(b.style))
                {
                    // rangecode and createtime are written onto the passed entity, so when the
                    // same entities are reused for several shops, each insert carries the current
                    // shop's values.
                    b.rangecode = code;
                    b.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                    barcodeManager.InsertBarcodeStyleEntity(b);
                }
            });
        }

        /// <summary>
        /// Returns the old style set adjusted by the requested styles. Requested styles not in the
        /// old set are dropped, and the caller's list is changed in place. Four of the old styles
        /// form two pairs. Requesting one style of a pair removes its partner, and a pair that is
        /// still complete at the end is removed entirely.
        /// </summary>
        private List<string> GetAllBarcodeStyle(List<string> lst)
        {
            List<string> allstyle = GetAllOldBarcodeStyle();
            List<string> remove = lst.Except(allstyle).ToList();
            lst.RemoveAll(i => remove.Contains(i));
            // Example: a request of ["F222W500N530C100"] removes "F222W500E520C100", so 10 of the
            // 11 old styles are returned.
            if (lst.Contains("F222W500N530C100"))
            {
                allstyle.Remove("F222W500E520C100");
            }
            if (lst.Contains("F222W500E520C100"))
            {
                allstyle.Remove("F222W500N530C100");
            }
            if (lst.Contains("F222W500E520N530C100"))
            {
                allstyle.Remove("F222W500N530E520C100");
            }
            if (lst.Contains("F222W500N530E520C100"))
            {
                allstyle.Remove("F222W500E520N530C100");
            }
            // The union appends requested styles that were removed above. If both members of a
            // pair were requested, both return here and are then removed by the checks below.
            allstyle = allstyle.Union(lst).ToList();
            // With an empty request, both pairs are still complete and all four styles are
            // removed, leaving 7 styles.
            if (allstyle.Contains("F222W500N530C100") && allstyle.Contains("F222W500E520C100"))
            {
                allstyle.Remove("F222W500N530C100");
                allstyle.Remove("F222W500E520C100");
            }
            if (allstyle.Contains("F222W500E520N530C100") && allstyle.Contains("F222W500N530E520C100"))
            {
                allstyle.Remove("F222W500E520N530C100");
                allstyle.Remove("F222W500N530E520C100");
            }
            return allstyle;
        }

        /// <summary>
        /// A new list is built on every call, so callers may change it without affecting other
        /// calls.
        /// </summary>
        private List<string> GetAllOldBarcodeStyle()
        {
            return new List<string>()
            {
                "F222W500E520N530C100",
                "F222W500N530E520C100",
                "F222W500N530C100",
                "F222W500E520C100",
                "F229W500E520C100",
                "F229W600E520N533",
                "F221W600N430C100",
                "F223W500E520N530C100",
                "F223W500N530C100",
                "F220W500E520C100",
                "F220W500E520N533C100"
            };
        }

        /// <summary>
        /// Maps a device's brand and its legacy style value to one of the old style strings,
        /// writing the same value to barcodestyle and barcodename. Every value assigned here is in
        /// GetAllOldBarcodeStyle. The same object is returned.
        /// </summary>
        private DeviceInstance EditBarcodestyle(DeviceInstance i)
        {
            switch (i.brand)
            {
                case "ACS_TM_dahua":
                    // Three legacy values have their own mapping, and any other value, including
                    // null, falls to the last branch.
                    if ("0701".Equals(i.barcodestyle))
                    {
                        i.barcodename = "F222W500E520N530C100";
                        i.barcodestyle = "F222W500E520N530C100";
                    }
                    else if ("0702".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F222W500N530E520C100";
                        i.barcodename = "F222W500N530E520C100";
                    }
                    else if ("0502".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F222W500N530C100";
                        i.barcodename = "F222W500N530C100";
                    }
                    else
                    {
                        i.barcodestyle = "F222W500E520C100";
                        i.barcodename = "F222W500E520C100";
                    }
                    break;
                case "ACS_TM_zalrivan":
                    i.barcodestyle = "F229W500E520C100";
                    i.barcodename = "F229W500E520C100";
                    break;
                case "ACS_TM_dingjian":
                    // Two legacy values share the first mapping, and everything else gets the
                    // second.
                    if ("0501".Equals(i.barcodestyle) || "dingjian_13".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F229W500E520C100";
                        i.barcodename = "F229W500E520C100";
                    }
                    else
                    {
                        i.barcodestyle = "F229W600E520N533";
                        i.barcodename = "F229W600E520N533";
                    }
                    break;
                case "ACS_TM_TOLEDO":
                    if ("0502".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F221W600N430C100";
                        i.barcodename = "F221W600N430C100";
                    }
                    else if ("23AAAAABBBBBQQQQQC".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F223W500E520N530C100";
                        i.barcodename = "F223W500E520N530C100";
                    }
                    else
                    {
                        i.barcodestyle = "F223W500N530C100";
                        i.barcodename = "F223W500N530C100";
                    }
                    break;
                case "ACS_TM_weltedor":
                case "ACS_TM_sigang":
                case "ACS_TM_naikesi":
                    i.barcodestyle = "F222W500E520C100";
                    i.barcodename = "F222W500E520C100";
                    break;
                case "ACS_TM_yousheng":
                    i.barcodestyle = "F220W500E520C100";
                    i.barcodename = "F220W500E520C100";
                    break;
                // Only "0501" gets the first mapping, and all other values get the second.
                case "ACS_TM_RLSscale":
                    if ("0501".Equals(i.barcodestyle))
                    {
                        i.barcodestyle = "F220W500E520C100";
                        i.barcodename = "F220W500E520C100";
                    }
                    else
                    {
                        i.barcodestyle = "F220W500E520N533C100";
                        i.barcodename = "F220W500E520N533C100";
                    }
                    break;
                default:
                    // An unknown brand is only logged and keeps its style. GetAllBarcodeStyle
                    // drops that style unless it is one of the old styles.
                    LogHelper.Info("brand not found:" + JsonConvert.SerializeObject(i));
                    break;
            }
            return i;
        }

    }
}
