/*
 * Keeps in-memory caches of one shop branch's barcode styles, device records, open device
 * controllers, receipt remark templates, grouped POS settings and theme settings, and writes
 * changes back through the config storage managers as JSON. Init must run first: it resolves the
 * industry that filters setting defaults, closes and clears every cache, reloads each one from
 * local storage, and starts opening hardware on a background task. GetApiInfo and
 * SaveMainPosConfig take a list of remotely fetched config items and merge it with local rows,
 * falling back to shop-level rows or to defaults, then save and upload. Defaults come from
 * ConfigCenterAttribute on enum members, and CheckSetting and CheckThemeSetting reconcile stored
 * settings against them. Most loaders log and swallow their own exceptions, so one failed step is
 * recorded and the following steps still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Device.Controller;
using FendaTec.Enums;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.PrintServices;
using FendaTec.Utils;
using FendaTec.Services.Common;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// Implements ILinkMaps. One instance holds the caches for one user at a time; calling Init
    /// again closes the open controllers and rebuilds every cache for the given user.
    /// </summary>
    public class ConfigLinkMaps : ILinkMaps
    {
        /// <summary>
        /// 行业
        /// </summary>
        private IndustryEnums industry;

        /// <summary>
        /// Barcode styles keyed by their style string. If stored rows contain the same style twice,
        /// ToDictionary throws in LoadBarcodeStyles and this stays as the empty dictionary ClearAll
        /// left.
        /// </summary>
        private Dictionary<string, BarcodeStyleEntity> _BarcodeDic = new Dictionary<string, BarcodeStyleEntity>();

        /// <summary>
        /// Open device controllers keyed by device guid. InitPhyicsServices adds a controller only
        /// when its SetDevice call returned true, and ClearAll calls CloseDevice on each before
        /// clearing.
        /// </summary>
        private Dictionary<string, IDeviceProperty> _dic = new Dictionary<string, IDeviceProperty>();

        /// <summary>
        /// Device records keyed by guid. UpdateDeviceList serializes the whole dictionary as the
        /// Device configuration row, so each add or delete rewrites the full set.
        /// InitPhyicsServices also writes isopen statuses into these records from its background
        /// task.
        /// </summary>
        private Dictionary<string, DeviceInstance> _DeviceInfoDic = new Dictionary<string, DeviceInstance>();

        /// <summary>
        /// Settings in groups: the outer key is an enum type name (the four built by GetInitSet),
        /// and the inner key is the enum member name, which is also the configcode. UpdateSettings
        /// and the merge loops index the four groups directly, so a cache missing one of them
        /// throws KeyNotFoundException there.
        /// </summary>
        private Dictionary<string, Dictionary<string, ConfigCenterEntity>> _SettingDic = new Dictionary<string, Dictionary<string, ConfigCenterEntity>>();

        /// <summary>
        /// Theme entries keyed by ThemeFlagEnums member name. They are stored in their own Theme
        /// row, separate from the grouped settings, although GetSettings returns both together.
        /// </summary>
        private Dictionary<string, ConfigCenterEntity> _ThemeSettingDic = new Dictionary<string, ConfigCenterEntity>();

        /// <summary>
        /// Receipt remark templates keyed by guid. SaveBillRemark caps new entries at 50, and the
        /// whole dictionary is stored as one JSON object in the Remarks row.
        /// </summary>
        private Dictionary<string, BillRemarkEntity> _BillRemarkDic = new Dictionary<string, BillRemarkEntity>();

        /// <summary>
        /// Its shopcode and branchcode scope every storage query in this class. It is taken from
        /// the login manager when the object is built and replaced by Init.
        /// </summary>
        public UserEntity _UserEntity = LoginUserManager.Instance.UserEntity;

        /// <summary>
        /// 初始化，生成配置缓存
        /// </summary>
        /// <param name="entity"></param>
        public void Init(UserEntity entity)
        {
            // Uses the application's product code as the industry source, so the industry comes
            // from AppContext rather than from the caller.
            Init(entity, AppContext.Instance.Productcode);
        }

        /// <summary>
        /// 初始化配置缓存
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="industry">行业来源 , 行业文件需有  枚举值（Enums 和 Industry.txt）</param>
        public void Init(UserEntity entity, string industry)
        {
            _UserEntity = entity;
            // A non-numeric string leaves indus at 0 after TryParse, and 0 is then checked like
            // any other value. When the number is not a defined IndustryEnums member, the industry
            // field keeps its previous value, which on a new object is the enum's default zero
            // value.
            int indus;
            int.TryParse(industry, out indus);
            if (Enum.IsDefined(typeof(IndustryEnums), indus))
            {
                this.industry = (IndustryEnums)Enum.ToObject(typeof(IndustryEnums), indus);
            }
            // Order matters. ClearAll closes controllers and empties the caches first. The
            // industry must already be set, because LoadSettings builds per-industry defaults
            // through CheckSetting. LoadAutoLancuch runs last because it reads and updates the
            // settings that LoadSettings produced.
            ClearAll();
            LoadBarcodeStyles();
            //设备
            LoadDevice();
            //备注
            LoadBillRemark();
            //配置中心
            LoadSettings();
            //主题
            LoadThemeSettings();

            // This has an effect only when LoadSettings filled _SettingDic. With no stored
            // settings row the cache stays empty, and auto-launch is not synced.
            LoadAutoLancuch();
        }
        /// <summary>
        /// 清楚缓存
        /// </summary>
        private void ClearAll()
        {
            // Each cached controller is closed before the map is dropped, so hardware opened by an
            // earlier InitPhyicsServices run is released before the reload.
            foreach (var dic in _dic)
            {
                dic.Value.CloseDevice();
            }
            _dic.Clear();
            _BarcodeDic.Clear();
            _DeviceInfoDic.Clear();
            _SettingDic.Clear();
            _ThemeSettingDic.Clear();
            _BillRemarkDic.Clear();
        }

        /// <summary>
        /// 添加条码方式
        /// </summary>
        /// <param name="b"></param>
        public void AddBarcodestyle(BarcodeStyleEntity b)
        {
            // A style that is already cached is silently ignored: nothing is inserted and nothing
            // is reported. A new style is stamped with the shop code as rangecode and the current
            // time as a long before it is inserted.
            if (!_BarcodeDic.ContainsKey(b.style))
            {
                var bardao = new BarcodeManager();
                b.rangecode = _UserEntity.shopcode;
                b.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                bardao.InsertBarcodeStyleEntity(b);
                // The cache is rebuilt from storage rather than adding b alone. This uses the
                // shop-code-only query, while LoadBarcodeStyles also filters by branch.
                // ToDictionary throws if those rows repeat a style.
                _BarcodeDic = bardao.GetBarcodeStyles(_UserEntity.shopcode).ToDictionary(i => i.style);
            }
        }
        /// <summary>
        /// 查询条码方式
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public BarcodeStyleEntity GetBarcodeStyle(string barcode)
        {
            if (_BarcodeDic.ContainsKey(barcode))
            {
                return _BarcodeDic[barcode];
            }
            return null;
        }
        /// <summary>
        /// 删除条码方式
        /// </summary>
        /// <param name="barcode"></param>
        public void DeleteBarStyle(string barcode)
        {
            // Storage is touched only for a cached style. The delete is scoped by style, shop and
            // branch, and then the cache entry is removed.
            if (_BarcodeDic.ContainsKey(barcode))
            {
                var bar = new BarcodeManager();
                bar.DeleteBarcodeStyle(barcode, _UserEntity.shopcode, _UserEntity.branchcode);
                _BarcodeDic.Remove(barcode);
            }
        }
        /// <summary>
        /// 获取条码方式
        /// </summary>
        /// <returns></returns>
        public List<BarcodeStyleEntity> GetBarcodeStyles()
        {
            return _BarcodeDic.Values.ToList();
        }
        /// <summary>
        /// 修改条码方式
        /// </summary>
        /// <param name="b"></param>
        /// <param name="oldstyle"></param>
        public void EditBarcodestyle(BarcodeStyleEntity b, string oldstyle)
        {
            // The save runs before the cache is touched. Removing oldstyle and adding under
            // b.style moves the entry when the style is renamed. If b.style already names another
            // cached entry, Add throws after the save has run.
            var bardao = new BarcodeManager();
            bardao.SaveBarcodeStyle(b);
            _BarcodeDic.Remove(oldstyle);
            _BarcodeDic.Add(b.style, b);
        }
        /// <summary>
        /// 判断条码方式是否存在
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool HasBarcodeStyle(string barcode)
        {
            return _BarcodeDic.ContainsKey(barcode);
        }
        /// <summary>
        /// 判断是否存在相仿的条码方式
        /// </summary>
        /// <param name="length"></param>
        /// <param name="depnum"></param>
        /// <returns></returns>
        public bool HasSimilarStyle(string length, string depnum)
        {
            // True when any cached style has both the same length and the same department number,
            // whatever its style key. For example, a stored style with length "13" and
            // departmentnum "2" matches ("13","2") but not ("13","3").
            return _BarcodeDic.Values.Count(i => i.length == length && i.departmentnum == depnum) > 0;
        }
        /// <summary>
        /// 判断已保存的条码设备的条码方式是否一样
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool HasSameStyleDevice(string barcode, string guid)
        {
            // Looks only at device records whose devicetype is "4". The device with the given guid
            // is excluded, so a device being edited does not match itself.
            return _DeviceInfoDic.Values.Count(i => i.devicetype == "4" && i.barcodestyle == barcode && i.guid != guid) > 0;
        }
        /// <summary>
        /// 设备添加或修改
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="device"></param>
        public void AddOrUpdate(string guid, IDeviceProperty device)
        {
            // Only the controller map changes. Nothing is persisted, and any controller previously
            // held under this guid is not closed here.
            if (_dic.ContainsKey(guid))
            {
                _dic[guid] = device;
                return;
            }
            _dic.Add(guid, device);
        }
        /// <summary>
        /// 添加信息设备
        /// </summary>
        /// <param name="device"></param>
        public void AddOrUpdateInstance(DeviceInstance device)
        {
            // Remove-then-add replaces a record that has the same guid. UpdateDeviceList then
            // writes the whole record set to storage.
            if (_DeviceInfoDic.ContainsKey(device.guid))
            {
                _DeviceInfoDic.Remove(device.guid);
            }
            _DeviceInfoDic.Add(device.guid, device);
            UpdateDeviceList();
        }
        /// <summary>
        /// 删除设备
        /// </summary>
        /// <param name="guid"></param>
        public void DeleteByGuid(string guid)
        {
            // Removes only the controller map entry. The device record, its stored row and the
            // controller object itself are left as they are.
            if (_dic.ContainsKey(guid))
            {
                _dic.Remove(guid);
            }
        }
        /// <summary>
        /// 删除设备
        /// </summary>
        /// <param name="guid"></param>
        public void DeleteInstance(string guid)
        {
            // Storage is rewritten only when the guid was cached; an unknown guid does nothing.
            if (_DeviceInfoDic.ContainsKey(guid))
            {
                _DeviceInfoDic.Remove(guid);
                UpdateDeviceList();
            }
        }
        /// <summary>
        /// 根据设备guid获取设备信息
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public DeviceInstance GetDeviceInfoByGuid(string guid)
        {
            if (_DeviceInfoDic.ContainsKey(guid))
            {
                return _DeviceInfoDic[guid];
            }
            return null;
        }
        /// <summary>
        /// 获取设备列表
        /// </summary>
        /// <returns></returns>
        public List<DeviceInstance> GetDeviceList()
        {
            // Returns a new list, but the DeviceInstance objects in it are the cached ones, so
            // editing them edits the cache without saving it.
            return _DeviceInfoDic.Values.ToList();
        }
        /// <summary>
        /// 根据guid查设备
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public IDeviceProperty SearchByGuid(string guid)
        {
            // Returns null both for an unknown guid and for a device that InitPhyicsServices did
            // not manage to open.
            if (_dic.ContainsKey(guid))
            {
                return _dic[guid];
            }
            return null;
        }
        /// <summary>
        /// 更改设备配置的缓存
        /// </summary>
        private void UpdateDeviceList()
        {
            try
            {
                // Reads the existing Device row for this shop and branch, or builds a new one with
                // empty configuration when none exists.
                var configDao = new ConfigManager();
                var entity = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Device).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (entity == null)
                {
                    entity = new ConfigurationEntity
                    {
                        shopcode = _UserEntity.shopcode,
                        type = ((int)ConfigurationEnums.Device).ToString(),
                        configuration = ""
                    };
                }
                // Null properties of each DeviceInstance are left out of the JSON. When the JSON
                // is read back, those properties keep whatever defaults the type gives them.
                var set = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                entity.configuration = JsonConvert.SerializeObject(_DeviceInfoDic, Formatting.None, set);
                entity.branchcode = _UserEntity.branchcode;
                // The version is copied only when DeviceVersion converts to a positive integer;
                // otherwise the row keeps its stored version. A value that Convert.ToInt32 cannot
                // parse throws, and because of the catch below nothing is then saved.
                if (Convert.ToInt32(RuntimeContext.Instance.DeviceVersion) > 0)
                {
                    entity.version = RuntimeContext.Instance.DeviceVersion;
                }
                configDao.SaveOrUpdate(entity);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers such as AddOrUpdateInstance and
                // InitPhyicsServices cannot tell whether the save happened.
                LogHelper.Error("UpdateDeviceList err", ex,"",false);
            }
        }

        /// <summary>
        /// Reloads the device cache from the stored Device row when that row has text, then writes
        /// the row back under the current branch with the runtime device version. LoadDevice(list)
        /// uses it when neither a local row nor a remote value is usable.
        /// </summary>
        private void NewUpdateDeviceList(int isinitial = 0)
        {
            try
            {
                var configDao = new ConfigManager();
                ConfigurationEntity entity = new ConfigurationEntity();
                // Uses QueryConfiguration, not the QueryConfigurationInfo call that
                // UpdateDeviceList and LoadDevice use.
                entity = configDao.QueryConfiguration(((int)ConfigurationEnums.Device).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (entity == null)
                {
                    entity = new ConfigurationEntity
                    {
                        id = 0,
                        shopcode = _UserEntity.shopcode,
                        type = ((int)ConfigurationEnums.Device).ToString(),
                        configuration = ""
                    };
                }
                var set = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // A row from another branch gets id 0 before its branchcode is overwritten just
                // below.
                if (entity.branchcode != _UserEntity.branchcode)
                {
                    entity.id = 0;
                }
                entity.configuration = entity.configuration;
                entity.branchcode = _UserEntity.branchcode;
                if (Convert.ToInt32(RuntimeContext.Instance.DeviceVersion) > 0)
                {
                    entity.version = RuntimeContext.Instance.DeviceVersion;
                }
                // Empty stored text keeps the current cache. Otherwise the cache is replaced, and
                // it becomes null if the stored text is the JSON literal null.
                if(!string.IsNullOrEmpty(entity.configuration))
                {
                    _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(entity.configuration);
                }

                configDao.SaveOrUpdate(entity);
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateDeviceList err", ex, "", false);
            }
        }
        /// <summary>
        /// 加载设备
        /// </summary>
        private void LoadDevice()
        {
            try
            {
                var devicedao = new ConfigManager();
                // Local storage is the only source here. A row with empty configuration takes the
                // else path, just like a missing row.
                var queryobj = devicedao.QueryConfigurationInfo(((int)ConfigurationEnums.Device).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (queryobj != null && !string.IsNullOrEmpty(queryobj.configuration))
                {
                    // The cache is replaced outright by the stored records. A JSON null skips both
                    // the hardware start and VersionUpdate.
                    _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(queryobj.configuration);
                    if (_DeviceInfoDic != null)
                    {
                        // Hardware is opened on a background task. VersionUpdate and the
                        // device-list log run as a continuation once that task ends, whether it
                        // succeeded or faulted, so Init returns before any device is open.
                        InitPhyicsServices().ContinueWith(_ =>
                        {
                            new NativeMethod().VersionUpdate();
                            LogHelper.Info(JsonConvert.SerializeObject(_DeviceInfoDic), "devicelist");
                        });
                    }
                }
                else
                {
                    // With no stored devices there is nothing to open, so VersionUpdate runs at
                    // once on the calling thread.
                    new NativeMethod().VersionUpdate();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadDevice err", ex,"",false);
            }
        }
        /// <summary>
        /// 物理设备初始化
        /// </summary>
        public Task<bool> InitPhyicsServices()
        {
            // Runs on a thread-pool task and returns true when at least one PrinterController
            // opened. It reads and writes _DeviceInfoDic and _dic while the caller carries on.
            return Task.Factory.StartNew(() =>
            {
                bool anyPrinterOpened = false;
                // Detected USB printers are only logged; the list is not used to match device
                // records.
                UsbHelper.FindUSBPrinter().ForEach(i =>
                {
                    LogHelper.Info("usbprinter:" + i);
                });
                // Devices whose isopen is "2" are skipped, so a device that failed once is not
                // retried until its status changes. OrderBy compares devicetype as strings, so
                // "10" is tried before "2".
                _DeviceInfoDic.Values.Where(i => i.isopen != "2").OrderBy(i => i.devicetype).ToList().ForEach(i =>
                {
                    try
                    {
                        string isopen = "0";
                        IDeviceProperty service = null;
                        // devicetype must parse as an integer; a non-numeric value throws and the
                        // outer catch marks the device "2". Four printer kinds share
                        // PrinterController. A type not listed leaves service null, and its record
                        // is left unchanged.
                        switch ((DeviceEnums)int.Parse(i.devicetype))
                        {
                            case DeviceEnums.TicketPrinter:
                            case DeviceEnums.LabelPrinter:
                            case DeviceEnums.triplicate:
                            case DeviceEnums.PricePrinter:
                                service = new PrinterController();
                                break;
                            case DeviceEnums.ElectronicScale:
                                service = new ElectronicScaleController();
                                break;
                            case DeviceEnums.BarcodeScale:
                                service = new BarcodeScaleController();
                                break;
                            case DeviceEnums.Display:
                                service = new DisplayController();
                                break;
                            case DeviceEnums.Cashbox:
                                service = new CashBoxController();
                                break;
                            case DeviceEnums.kds:
                                service = new KdsController();
                                break;
                            case DeviceEnums.VehicleIdentify:
                                service = new VehicleIdentifyController();
                                break;
                            case DeviceEnums.IDCard:
                                service = new ICCardController();
                                break;
                        }
                        if (service != null)
                        {
                            try
                            {
                                // SetDevice returning false gives "0", and an exception gives "2".
                                // DeviceInfo is set whenever SetDevice returns without throwing.
                                isopen = service.SetDevice(i) ? "1" : "0";
                                service.DeviceInfo = i;
                            }
                            catch (Exception ex)
                            {
                                // A controller whose SetDevice threw is closed before the device
                                // is marked "2", so it is never cached.
                                service.CloseDevice();
                                LogHelper.Error("LoadDevice err,isopen status will set 2", ex,"",false);
                                isopen = "2";
                            }

                            // Only opened controllers are cached, replacing any earlier controller
                            // under the same guid. Controllers that did not open are closed at
                            // once.
                            if ("1".Equals(isopen))
                            {
                                if (_dic.ContainsKey(i.guid))
                                {
                                    _dic[i.guid] = service;
                                }
                                else
                                {
                                    _dic.Add(i.guid, service);
                                }
                                if(service is PrinterController)
                                {
                                    anyPrinterOpened = true;
                                }
                            }
                            else
                            {
                                service.CloseDevice();
                            }
                            // The status is written into the record only when it changed. The
                            // UpdateDeviceList call after the loop persists every record, changed
                            // or not.
                            if (!i.isopen.Equals(isopen))
                            {
                                _DeviceInfoDic[i.guid].isopen = isopen;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        LogHelper.Error("LoadDevice err,isopen status will set 2:2", e,"",false);
                        // Any other failure for this device, including a devicetype that does not
                        // parse, also marks it "2", so later runs skip it.
                        i.isopen = "2";
                    }

                });
                // One save is made after every device has been tried, instead of one save per
                // device.
                UpdateDeviceList();
                return anyPrinterOpened;
            });
        }
        /// <summary>
        /// 加载条码方式
        /// </summary>
        private void LoadBarcodeStyles()
        {
            try
            {
                var bardao = new BarcodeManager();
                // This query is scoped by both shop and branch code. If it throws, _BarcodeDic
                // keeps the empty dictionary that ClearAll left.
                var list = bardao.GetBarcodeStyles(_UserEntity.shopcode, _UserEntity.branchcode);
                _BarcodeDic = list.ToDictionary(i => i.style);
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadBarcodeStyles err", ex,"",false);
            }

        }
        /// <summary>
        /// 删除备注模板
        /// </summary>
        /// <param name="guid"></param>
        public void DeleteRemark(string guid)
        {
            // Nothing happens for an unknown guid. The cache entry is removed before serializing,
            // so the stored JSON holds only the remaining templates.
            if (_BillRemarkDic.ContainsKey(guid))
            {
                var dao = new ConfigManager();
                var entity = dao.QueryConfiguration(((int)ConfigurationEnums.Remarks).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                _BillRemarkDic.Remove(guid);
                entity.configuration = JsonConvert.SerializeObject(_BillRemarkDic);
                dao.SaveOrUpdate(entity);
            }
        }
        /// <summary>
        /// 获取所有小票备注
        /// </summary>
        /// <returns></returns>
        public List<BillRemarkEntity> GetBillRemarks()
        {
            return _BillRemarkDic.Values.ToList();
        }
        /// <summary>
        /// 添加小票备注
        /// </summary>
        /// <param name="remark"></param>
        /// <returns></returns>
        public string SaveBillRemark(BillRemarkEntity remark)
        {
            try
            {
                // A remark without a guid gets a fresh one and is therefore treated as new.
                if (string.IsNullOrEmpty(remark.guid))
                {
                    remark.guid = Guid.NewGuid().ToString();
                }
                // The 50-template limit applies only to new guids. With 50 cached, a new remark
                // returns the limit message and nothing changes. Editing an existing guid still
                // works, and it copies only the remark text onto the cached entry.
                if (!_BillRemarkDic.ContainsKey(remark.guid))
                {
                    //不能大于50条
                    if (_BillRemarkDic.Count >= 50)
                    {
                        return "添加失败，模板达到上限！";
                    }
                    _BillRemarkDic.Add(remark.guid, remark);
                }
                else
                {
                    _BillRemarkDic[remark.guid].remark = remark.remark;
                }
                // The whole remark cache is rewritten as one JSON object, and a missing Remarks
                // row is created for this shop and branch. The cache is updated before this save,
                // so if the save throws, the entry stays in memory while the general failure
                // message is returned.
                var dao = new ConfigManager();
                var entity = dao.QueryConfiguration(((int)ConfigurationEnums.Remarks).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (entity == null)
                {
                    entity = new ConfigurationEntity
                    {
                        id = 0,
                        type = ((int)ConfigurationEnums.Remarks).ToString(),
                        shopcode = _UserEntity.shopcode,
                        branchcode = _UserEntity.branchcode,
                        configuration = ""
                    };
                }
                entity.configuration = JsonConvert.SerializeObject(_BillRemarkDic);
                dao.SaveOrUpdate(entity);
                // An empty string means success; any other return value is a message for the user.
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetBillRemarks err", ex,"",false);
            }
            return "添加失败";

        }
        /// <summary>
        /// 加载小票备注
        /// </summary>
        private void LoadBillRemark()
        {
            try
            {
                var dao = new ConfigManager();
                var config = dao.QueryConfigurationInfo(((int)ConfigurationEnums.Remarks).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                // A missing row leaves the empty cache that ClearAll produced, and a row whose
                // JSON is null also yields an empty dictionary.
                if (config != null)
                {
                    _BillRemarkDic = JsonConvert.DeserializeObject<Dictionary<string, BillRemarkEntity>>(config.configuration) ?? new Dictionary<string, BillRemarkEntity>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadBillRemark err", ex, "", false);
            }

        }
        /// <summary>
        /// 获取设备列表从数据库
        /// </summary>
        /// <returns></returns>
        public List<DeviceConfigEntity> GetDeviceConfig()
        {
            try
            {
                var dao = new ConfigManager();
                // Queries type "2" with an empty branch code, while SaveDeviceConfig queries with
                // the user's branch code. A missing row, null JSON or any error returns an empty
                // list.
                var entity = dao.QueryConfiguration("2", _UserEntity.shopcode, "");
                if (entity != null)
                {
                    return JsonConvert.DeserializeObject<List<DeviceConfigEntity>>(entity.configuration) ?? new List<DeviceConfigEntity>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetDeviceConfig err", ex,"",false);
            }
            return new List<DeviceConfigEntity>();
        }
        /// <summary>
        /// 保存设备列表至数据库
        /// </summary>
        /// <param name="lst"></param>
        public void SaveDeviceConfig(List<DeviceConfigEntity> lst)
        {
            try
            {
                var dao = new ConfigManager();
                var entity = new ConfigurationEntity();
                entity = dao.QueryConfiguration("2", _UserEntity.shopcode, _UserEntity.branchcode);
                var set = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // A new row here also gets the user's servercode as rangecode.
                if (entity == null)
                {
                    entity = new ConfigurationEntity
                    {
                        id = 0,
                        type = "2",
                        shopcode = _UserEntity.shopcode,
                        rangecode = _UserEntity.servercode,
                        branchcode = _UserEntity.branchcode
                    };
                }
                entity.configuration = JsonConvert.SerializeObject(lst, Formatting.None, set);
                // A row from another branch gets its id cleared and its branch code replaced before saving.
                if (entity.branchcode != _UserEntity.branchcode)
                {
                    entity.id = 0;
                    entity.branchcode = _UserEntity.branchcode;
                }
                dao.SaveOrUpdate(entity);
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveDeviceConfig err", ex,"",false);
            }

        }
        /// <summary>
        /// 获取所有配置项
        /// </summary>
        /// <returns></returns>
        public List<ConfigCenterEntity> GetSettings()
        {
            // Flattens every setting group and then the theme entries into one list. The entries
            // are the cached objects, so changing them changes the cache without saving it.
            var lst = new List<ConfigCenterEntity>();
            foreach (var dic in _SettingDic)
            {
                lst.AddRange(dic.Value.Values.ToList());
            }
            lst.AddRange(_ThemeSettingDic.Values.ToList());
            return lst;
        }
        /// <summary>
        /// 重置配置
        /// </summary>
        /// <param name="type">0 快捷键</param>
        public void ResetSetting(string type)
        {
            try
            {
                var configDao = new ConfigManager();
                var dic = new Dictionary<string, ConfigCenterEntity>();
                // "0" to "3" select shortcut keys, payment, common or message settings, and the
                // chosen group is replaced with fresh defaults. Any other value does nothing. Only
                // the cache changes here; storage is updated by a later SaveSettings, such as the
                // one UpdateSettings makes.
                switch (type)
                {
                    case "0":
                        dic = GetInitShortcutKey();
                        _SettingDic[typeof(ShortcutKeyCodeEnums).Name] = dic;
                        break;
                    case "1":
                        dic = GetInitPayment();
                        _SettingDic[typeof(PaymentCodeEnums).Name] = dic;
                        break;
                    case "2":
                        dic = GetInitCommon();
                        _SettingDic[typeof(CommonCodeEnums).Name] = dic;
                        break;
                    case "3":
                        dic = GetInitMessage();
                        _SettingDic[typeof(MessageFlagEnums).Name] = dic;
                        break;

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ResetSetting err", ex,"",false);
            }
        }
        /// <summary>
        /// 快捷件部分重置
        /// </summary>
        /// <param name="edits"></param>
        public void ResetShortcutKeyPart(List<string> edits)
        {
            // Only codes that still exist among the shortcut defaults are reset; other codes in
            // edits are ignored. The whole settings cache is then saved without a try/catch, so
            // storage errors reach the caller.
            var dic = GetInitShortcutKey();
            edits.ForEach(i =>
            {
                if (dic.ContainsKey(i))
                {
                    if (_SettingDic[typeof(ShortcutKeyCodeEnums).Name].ContainsKey(i))
                    {
                        _SettingDic[typeof(ShortcutKeyCodeEnums).Name].Remove(i);
                    }
                    _SettingDic[typeof(ShortcutKeyCodeEnums).Name].Add(i, dic[i]);
                }
            });
            SaveSettings();
        }
        /// <summary>
        /// 更新设置
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool UpdateSettings(string code, string value)
        {
            try
            {
                // Groups are searched in a fixed order: shortcut keys, common, payment, message,
                // then theme. The first group that holds the code wins, so a code present in two
                // groups is updated only in the first. A missing group throws
                // KeyNotFoundException, which is logged and returns false.
                if (_SettingDic[typeof(ShortcutKeyCodeEnums).Name].ContainsKey(code))
                {
                    _SettingDic[typeof(ShortcutKeyCodeEnums).Name][code].configvalue = value;
                    SaveSettings();
                    return true;
                }
                if (_SettingDic[typeof(CommonCodeEnums).Name].ContainsKey(code))
                {
                    _SettingDic[typeof(CommonCodeEnums).Name][code].configvalue = value;
                    SaveSettings();
                    return true;
                }

                if (_SettingDic[typeof(PaymentCodeEnums).Name].ContainsKey(code))
                {
                    _SettingDic[typeof(PaymentCodeEnums).Name][code].configvalue = value;
                    SaveSettings();
                    return true;
                }

                if (_SettingDic[typeof(MessageFlagEnums).Name].ContainsKey(code))
                {
                    _SettingDic[typeof(MessageFlagEnums).Name][code].configvalue = value;
                    SaveSettings();
                    return true;
                }

                if (_ThemeSettingDic.ContainsKey(code))
                {
                    _ThemeSettingDic[code].configvalue = value;
                    SaveThemeSettings();
                    return true;
                }
                // An unknown code saves nothing and returns false.
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error($"UpdateSettings err code:{code},value:{value}", ex,"",false);
            }
            return false;
        }
        /// <summary>
        /// 加载设置
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                var configDao = new ConfigManager();
                var configobj = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (configobj != null)
                {
                    // Stored settings are reconciled with the current enum defaults and written
                    // straight back. On each Init, codes removed from the enums therefore
                    // disappear and new codes appear with their default values. With no stored
                    // row, _SettingDic stays empty.
                    _SettingDic = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(configobj.configuration);
                    CheckSetting();
                    configobj.configuration = JsonConvert.SerializeObject(_SettingDic);
                    configDao.SaveOrUpdate(configobj);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSettings err", ex,"",false);
            }
        }




        /// <summary>
        /// 加载主题设置
        /// </summary>
        private void LoadThemeSettings()
        {
            try
            {
                var configDao = new ConfigManager();
                var configentity = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Theme).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (configentity != null)
                {
                    // CheckThemeSetting adds theme codes missing from the stored row but keeps the
                    // stored values and any extra codes.
                    _ThemeSettingDic = JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(configentity.configuration);
                    CheckThemeSetting();
                    //皮肤背景色默认值
                    if (_ThemeSettingDic.ContainsKey("theme_primary_color") && string.IsNullOrEmpty(_ThemeSettingDic["theme_primary_color"].configvalue) && AppContext.Instance.PackageOrigin != null)
                    {
                        //主题来自安装包
                        dynamic theme = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                        // PackageOrigin is parsed as JSON, and its themecolor fills the primary
                        // colour only when the stored colour is empty; a stored colour is not
                        // overwritten.
                        if (theme != null)
                        {
                            _ThemeSettingDic["theme_primary_color"].configvalue = theme.themecolor;
                        }
                    }
                    // The row is saved even when nothing changed, so every Init rewrites it.
                    configentity.configuration = JsonConvert.SerializeObject(_ThemeSettingDic);
                    configDao.SaveOrUpdate(configentity);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadThemeSettings err", ex,"",false);
            }
        }

        /// <summary>
        /// 保存设置项
        /// </summary>
        private void SaveSettings()
        {
            // Saves the whole grouped cache without error handling of its own. A missing row is
            // created for this shop and branch, and a row from another branch gets id 0.
            // uploadstate is set to "0" on every save, while rows built from remote data below use
            // "1".
            var configDao = new ConfigManager();
            var configentity = new ConfigurationEntity();
            configentity = configDao.QueryConfiguration(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
            if (configentity == null)
            {
                configentity = new ConfigurationEntity
                {
                    id = 0,
                    shopcode = _UserEntity.shopcode,
                    type = ((int)ConfigurationEnums.Settings).ToString(),
                    branchcode =_UserEntity.branchcode
                };
            }
            if(configentity.branchcode != _UserEntity.branchcode)
            {
                configentity.id = 0;
            }
            configentity.configuration = JsonConvert.SerializeObject(_SettingDic);
            configentity.uploadstate = "0";
            configentity.branchcode = _UserEntity.branchcode;
            configDao.SaveOrUpdate(configentity);

        }

        /// <summary>
        /// Reloads _SettingDic from the stored Settings row when it has text, then saves it back
        /// with uploadstate "0". With no row, a new one is built and CheckSetting adds defaults to
        /// whatever is already cached. MainPosConfig calls it.
        /// </summary>
        private void SaveMainPosSettings()
        {
            var configDao = new ConfigManager();
            var configentity = new ConfigurationEntity();
            configentity = configDao.QueryConfiguration(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
            if (configentity != null && !string.IsNullOrEmpty(configentity.configuration))
            {
                // A stored row with text overrides what is in memory; an empty row keeps the
                // current cache.
                _SettingDic = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(configentity.configuration);
            }
            if (configentity == null)
            {
                configentity = new ConfigurationEntity
                {
                    id = 0,
                    shopcode = _UserEntity.shopcode,
                    type = ((int)ConfigurationEnums.Settings).ToString(),
                    branchcode = _UserEntity.branchcode
                };
                CheckSetting();
            }

            configentity.configuration = JsonConvert.SerializeObject(_SettingDic);
            configentity.uploadstate = "0";
            configentity.branchcode = _UserEntity.branchcode;
            configDao.SaveOrUpdate(configentity);
        }
        /// <summary>
        /// 保存设置主题
        /// </summary>
        public void SaveThemeSettings()
        {
            // Three cases decide what is saved. With no row, defaults from ThemeFlagEnums are
            // used. With a row but an empty cache, the stored JSON is used, or defaults if that is
            // empty too. Otherwise the current cache is saved as it is.
            var configDao = new ConfigManager();
            var configentity = configDao.QueryConfiguration(((int)ConfigurationEnums.Theme).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
            if (configentity == null)
            {
                configentity = new ConfigurationEntity
                {
                    shopcode = _UserEntity.shopcode,
                    branchcode = _UserEntity.branchcode,
                    type = ((int)ConfigurationEnums.Theme).ToString()
                };
                // A new row starts from the theme defaults, and the current theme cache is
                // discarded.
                _ThemeSettingDic = GetInitThemeSettting();
                CheckThemeSetting();
            }
            else if (_ThemeSettingDic == null || _ThemeSettingDic.Count == 0)
            {
                _ThemeSettingDic = JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(configentity.configuration);
                if (_ThemeSettingDic == null || _ThemeSettingDic.Count == 0)
                {
                    _ThemeSettingDic = GetInitThemeSettting();
                    CheckThemeSetting();
                }

            }
            configentity.configuration = JsonConvert.SerializeObject(_ThemeSettingDic);
            configDao.SaveOrUpdate(configentity);
        }
        /// <summary>
        /// 检查主题配置
        /// </summary>
        public void CheckThemeSetting()
        {
            // Only adds: each ThemeFlagEnums code missing from the cache is inserted with its
            // default value. Stored values, and codes no longer in the enum, are kept. A null
            // cache throws.
            var dic = GetEnumnameAtt(typeof(ThemeFlagEnums));
            var keys = dic.Keys.ToList();
            var thememodekeys = _ThemeSettingDic.Keys.ToList();
            keys.Except(thememodekeys).ToList().ForEach(i =>
            {
                _ThemeSettingDic.Add(i, dic[i]);
            });
        }
        /// <summary>
        /// 检查配置设置
        /// </summary>
        public void CheckSetting()
        {
            // For each default group, an existing group loses codes that are no longer in the
            // defaults (each one logged) and gains the missing ones with default values, keeping
            // values for codes in both; a missing group is added whole. Example: stored {a:1, x:9}
            // with defaults {a:0, b:0} gives {a:1, b:0}. Stored groups with other names are left
            // alone.
            foreach (var dic in GetInitSet())
            {
                var keys = dic.Value.Keys.ToList();
                if (_SettingDic.ContainsKey(dic.Key))
                {
                    var mogkeys = _SettingDic[dic.Key].Keys.ToList();
                    var exceptlst = keys.Except(mogkeys).ToList();
                    mogkeys.Except(keys).ToList().ForEach(i =>
                    {
                        LogHelper.Info("setting remove:" + i);
                        _SettingDic[dic.Key].Remove(i);
                    });
                    exceptlst.ForEach(i =>
                    {
                        _SettingDic[dic.Key].Add(i, dic.Value[i]);
                    });
                }
                else
                {
                    _SettingDic.Add(dic.Key, dic.Value);
                }
            }
        }
        /// <summary>
        /// 获取配置缓存
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, ConfigCenterEntity>> GetInitSet()
        {
            // Builds four fresh default groups keyed by enum type name. Three of them are filtered
            // by the industry field, so the result depends on Init having set it.
            return new Dictionary<string, Dictionary<string, ConfigCenterEntity>>
            {
                { typeof(ShortcutKeyCodeEnums).Name,GetInitShortcutKey() },
                { typeof(CommonCodeEnums).Name,GetInitCommon() },
                { typeof(MessageFlagEnums).Name,GetInitMessage() },
                { typeof(PaymentCodeEnums).Name,GetInitPayment() }
            };
        }
        /// <summary>
        /// //这里是需要跟配置中心进行跟进的  新增配置修改
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, ConfigCenterEntity> GetInitShortcutKey()
        {
            // Shortcut keys, like theme codes, are not filtered by industry or show: every member
            // carrying a ConfigCenterAttribute is included.
            return GetEnumnameAtt(typeof(ShortcutKeyCodeEnums));
        }

        private Dictionary<string, ConfigCenterEntity> GetInitCommon()
        {
            return GetEnumnameAttIndustry(typeof(CommonCodeEnums));
        }

        private Dictionary<string, ConfigCenterEntity> GetInitMessage()
        {
            return GetEnumnameAttIndustry(typeof(MessageFlagEnums));
        }

        private Dictionary<string, ConfigCenterEntity> GetInitPayment()
        {
            return GetEnumnameAttIndustry(typeof(PaymentCodeEnums));
        }
        public Dictionary<string, ConfigCenterEntity> GetInitThemeSettting()
        {
            return GetEnumnameAtt(typeof(ThemeFlagEnums));
        }
        /// <summary>
        /// 获取配置中心
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private Dictionary<string, ConfigCenterEntity> GetEnumnameAtt(Type type)
        {
            var configsByCode = new Dictionary<string, ConfigCenterEntity>();
            try
            {
                // The key and configcode are the enum member name, and the name and value come
                // from the member's first ConfigCenterAttribute. Members without the attribute are
                // skipped. An error part-way through is logged, and the partial dictionary is
                // returned.
                Enum.GetNames(type).ToList().ForEach(i =>
                {
                    object[] objs = type.GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                    if (objs.Length > 0)
                    {
                        var attr = ((ConfigCenterAttribute[])objs);
                        var config = new ConfigCenterEntity()
                        {
                            configname = attr[0].name,
                            configvalue = attr[0].value,
                            configcode = i
                        };
                        // Enum member names are unique within one enum, so Add cannot collide.
                        configsByCode.Add(i, config);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetEnumnames err", ex,"",false);
            }
            return configsByCode;
        }
        /// <summary>
        /// 获取配置中心（根据行业展示）
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private Dictionary<string, ConfigCenterEntity> GetEnumnameAttIndustry(Type type)
        {
            var configsByCode = new Dictionary<string, ConfigCenterEntity>();
            try
            {
                Enum.GetNames(type).ToList().ForEach(i =>
                {
                    object[] objs = type.GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                    if (objs.Length > 0)
                    {
                        // A member may carry one attribute per industry, and the one matching the
                        // industry field is used. The member is left out when no attribute matches
                        // or when the matching one has show set to false. For example, a member
                        // with attributes for industries A and B appears under B only if B's
                        // attribute has show true.
                        var attr = ((ConfigCenterAttribute[])objs).FirstOrDefault(x => x.industry == industry);
                        if (attr != null && attr.show)
                        {
                            var config = new ConfigCenterEntity()
                            {
                                configname = attr.name,
                                configvalue = attr.value,
                                configcode = i
                            };
                            configsByCode.Add(i, config);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetEnumnameobjs err", ex,"",false);
            }
            return configsByCode;
        }
        /// <summary>
        /// 加载开机自启
        /// </summary>
        private void LoadAutoLancuch()
        {
            // Any non-empty value from RegHelper.GetAutoLaunch counts as "1", and an empty one as
            // "0". The sync goes through UpdateSettings, so the Settings row is saved every time,
            // even when the value is unchanged.
            string isAutoLaunch = RegHelper.GetAutoLaunch() == "" ? "0" : "1";

            if (_SettingDic.Count > 0)
            {
                // When _SettingDic is non-empty it must contain the CommonCodeEnums group, because
                // this indexer has no try/catch around it.
                if (_SettingDic[typeof(CommonCodeEnums).Name].ContainsKey(CommonCodeEnums.auto_launch.ToString()))
                {
                    UpdateSettings(CommonCodeEnums.auto_launch.ToString(), isAutoLaunch);
                }
            }
        }

        /// <summary>
        /// 加载单品备注
        /// </summary>
        public void LoadSingleProductRemark()
        {
            // Rehomes the remark rows returned for this shop and branch. Rows from another branch
            // get a new guid, every row is stamped with the user's shop and branch codes, and the
            // list is passed to SaveChangeList.
            try
            {
                var remarkDao = new RemarkManager();
                List<SkuRemarkEntity> lst;
                lst = remarkDao.NewLoadRemarkInfo(_UserEntity.shopcode, _UserEntity.branchcode);
                if (lst != null && lst.Count > 0)
                {
                    foreach (var item in lst)
                    {
                        if (item.branchcode != _UserEntity.branchcode)
                        {
                            // The new guid is assigned before the branch code is overwritten,
                            // because the comparison needs the old branch.
                            item.guid = Guid.NewGuid().ToString();
                        }
                        item.shopcode = _UserEntity.shopcode;
                        item.branchcode = _UserEntity.branchcode;
                    }

                    remarkDao.SaveChangeList(lst);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSingleProductRemark", ex,"",false);
            }
        }

        /// <summary>
        /// 加载单品备注
        /// </summary>
        public void LoadSingleProductRemark(List<ConfigDataItem> singleList)
        {
            try
            {
                var remarkDao = new RemarkManager();
                // Picks the sku_remark_setconfig item from the remote list. A null list or no
                // match gives an empty item, whose configvalue is then treated as empty below.
                var singleConfigObj = singleList?.Where(p => p.configcode == "sku_remark_setconfig").FirstOrDefault() ?? new ConfigDataItem();
                var libconfig = remarkDao.NewLoadRemarkInfo(_UserEntity.shopcode, _UserEntity.branchcode);
                List<SkuRemarkEntity> changelst;
                if (libconfig != null && libconfig.Count > 0)
                {
                    // Only the first shop-and-branch group in the local rows is rehomed and saved;
                    // rows in other groups are not saved here. The remote version is copied only
                    // when the remote item has a value.
                    var cgroup = libconfig.GroupBy(p => new { p.shopcode, p.branchcode }).FirstOrDefault();
                    var verlist = libconfig.Where(p => p.shopcode == cgroup.Key.shopcode && p.branchcode == cgroup.Key.branchcode).ToList() ?? new List<SkuRemarkEntity>();
                    if (singleConfigObj != null && !string.IsNullOrEmpty(singleConfigObj.configvalue))
                    {
                        foreach (var item in verlist)
                        {
                            if (item.branchcode != _UserEntity.branchcode)
                            {
                                item.guid = Guid.NewGuid().ToString();
                            }
                            item.version = singleConfigObj.version;
                            item.shopcode = _UserEntity.shopcode;
                            item.branchcode = _UserEntity.branchcode;
                        }
                    }
                    else
                    {
                        foreach (var item in verlist)
                        {
                            if (item.branchcode != _UserEntity.branchcode)
                            {
                                item.guid = Guid.NewGuid().ToString();
                            }
                            item.shopcode = _UserEntity.shopcode;
                            item.branchcode = _UserEntity.branchcode;
                        }
                    }
                    remarkDao.SaveChangeList(verlist);
                }
                else
                {
                    changelst = new List<SkuRemarkEntity>();
                    // With no local rows, a remote value longer than five characters is read as a
                    // list of remarks. Each one becomes a new row with a new guid, the remote
                    // version and uploadstate "1", and only skuremark is copied from it.
                    if (singleConfigObj != null && !string.IsNullOrEmpty(singleConfigObj.configvalue) && singleConfigObj.configvalue.Length > 5)
                    {
                        foreach (var item in JsonConvert.DeserializeObject<List<SkuRemarkEntity>>(singleConfigObj.configvalue))
                        {
                            var remark = new SkuRemarkEntity();
                            remark.guid = Guid.NewGuid().ToString();
                            remark.skuremark = item.skuremark;
                            remark.version = singleConfigObj.version;
                            remark.uploadstate = "1";
                            remark.shopcode = _UserEntity.shopcode;
                            remark.branchcode = _UserEntity.branchcode;
                            changelst.Add(remark);
                        }
                        if (changelst != null && changelst.Count > 0)
                        {
                            var cdao = new RemarkManager();
                            cdao.InsertableChangeList(changelst);
                        }
                    }
                    else
                    {
                        // Otherwise, remarks are copied into new rows for this user from the first
                        // shop-and-branch group that LoadRemarkInfo returns; that call is made
                        // without shop or branch arguments.
                        var newlist = new List<SkuRemarkEntity>();
                        var relist = remarkDao.LoadRemarkInfo();
                        if (relist != null && relist.Count > 0)
                        {
                            var cgroup = relist.GroupBy(p => new { p.shopcode, p.branchcode }).FirstOrDefault();
                            var verremarklist = relist.Where(p => p.shopcode == cgroup.Key.shopcode && p.branchcode == cgroup.Key.branchcode).ToList() ?? new List<SkuRemarkEntity>();
                            foreach (var item in verremarklist)
                            {
                                var remark = new SkuRemarkEntity();
                                remark.guid = Guid.NewGuid().ToString();
                                remark.skuremark = item.skuremark;
                                remark.uploadstate = "1";
                                remark.shopcode = _UserEntity.shopcode;
                                remark.branchcode = _UserEntity.branchcode;
                                newlist.Add(remark);
                            }
                            var cdao = new RemarkManager();
                            cdao.InsertableChangeList(newlist);
                        }
                    }
                    // The upload runs only on this path, after new rows were created or none were
                    // found. The path that rehomes existing local rows does not upload.
                    var ser = new ConfigInfoService();
                    ser.UploadSingleProductRemarksConfig();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSingleProductRemark", ex,"",false);
            }
        }


        /// <summary>
        /// 获取基本设置中设置项的值
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetCommonCodeEnumsValue(string code)
        {
            try
            {
                // An empty settings cache returns "1" without looking up the code. An unknown code
                // throws inside the try, is logged, and also returns "1", so a caller cannot tell
                // a stored "1" from a missing setting.
                if (_SettingDic.Count > 0)
                {
                    return _SettingDic[typeof(CommonCodeEnums).Name][code].configvalue;
                }
                else
                {
                    LogHelper.Info("GetCommonCodeEnumsValue _SettingDic 为空");
                    return "1";
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetCommonCodeEnumsValue err", ex,"",false);
            }
            return "1";

        }

        /// <summary>
        /// 获获取支付方式设置项的值
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetPaymentCodeEnumsValue(string code)
        {
            try
            {
                // Same pattern as GetCommonCodeEnumsValue, with "5" returned for an empty cache or
                // a failed lookup.
                if (_SettingDic.Count > 0)
                {
                    return _SettingDic[typeof(PaymentCodeEnums).Name][code].configvalue;
                }
                else
                {
                    LogHelper.Info("GetPaymentCodeEnumsValue _SettingDic 为空");
                    return "5";
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetPaymentCodeEnumsValue err", ex,"",false);
            }
            return "5";
        }

        /// <summary>
        ///  主站获取设备配置
        /// </summary>
        public void GetApiInfo(string deviceCode)
        {
            // Fetches the remote config items for the device code once and passes the same list to
            // each loader, which merges it with local rows. Each loader catches its own errors, so
            // one failure does not stop the next. Unlike Init, the caches are not cleared first
            // and the industry is not re-read.
            var list = new ConfigInfoService().QueryConfigList("", deviceCode);
            LoadDevice(list);
            LoadBillRemark(list);
            LoadSettings(list);
            LoadThemeSettings(list);
            LoadSingleProductRemark(list);
            // Sets the sckey_receipt and sckey_fastpayment shortcut values to "+" after the
            // settings load; each call saves the Settings row.
            UpdateSettings("sckey_receipt", "+");
            UpdateSettings("sckey_fastpayment", "+");
            LoadAutoLancuch();
        }

        /// <summary>
        /// 主站获取设备配置重载函数
        /// </summary>
        public void GetApiInfo()
        {
            GetApiInfo("");
        }


        /// <summary>
        /// 设备配置信息
        /// </summary>
        /// <param name="deviceList"></param>
        private void LoadDevice(List<ConfigDataItem> deviceList)
        {
            try
            {
                var devicedao = new ConfigManager();
                // deviceList must be non-null, because Where runs before the later null checks; a
                // null list ends in the catch and nothing is loaded.
                var deviceobj = deviceList.Where(p => p.configcode == "device_setconfig" ).ToList()?.FirstOrDefault();
                ConfigurationEntity queryobj = new ConfigurationEntity();
                queryobj = devicedao.QueryConfigurationInfo(((int)ConfigurationEnums.Device).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                // A non-empty local row wins: the cache is built from it, and the row is rehomed
                // to this branch if needed, saved and uploaded. This path does not call
                // InitPhyicsServices, so no controllers are opened from it.
                if (queryobj != null && !string.IsNullOrEmpty(queryobj.configuration))
                {
                    _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(queryobj.configuration);
                    if (deviceList != null && deviceList.Count > 0 &&  deviceobj != null && !string.IsNullOrEmpty(deviceobj.configvalue))
                    {
                        // The remote item contributes only its version, and only when its value is
                        // non-empty.
                        queryobj.version = deviceobj.version;
                    }
                    if(queryobj.branchcode != _UserEntity.branchcode)
                    {
                        queryobj.id = 0;
                        queryobj.branchcode = _UserEntity.branchcode;
                    }
                    devicedao.SaveOrUpdate(queryobj);
                    new ConfigInfoService().UploadDeviceConfig();
                }
                else
                {
                    // With no usable local row, a non-empty remote value becomes a new Device row
                    // with uploadstate "1" and the hardware is opened in the background. Otherwise
                    // NewUpdateDeviceList reloads from whatever Device row QueryConfiguration
                    // finds.
                    if (deviceList != null && deviceList.Count > 0 && deviceobj != null && !string.IsNullOrEmpty(deviceobj.configvalue))
                    {
                        queryobj = new ConfigurationEntity
                        {
                            id = 0,
                            shopcode = _UserEntity.shopcode,
                            type = ((int)ConfigurationEnums.Device).ToString()
                        };
                        queryobj.configuration = deviceobj.configvalue;
                        queryobj.uploadstate = "1";
                        queryobj.version = deviceobj.version;
                        queryobj.branchcode = _UserEntity.branchcode;
                        devicedao.SaveOrUpdate(queryobj);
                        // The cache is built from the same remote text that was just saved.
                        _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(deviceobj.configvalue);
                        if(_DeviceInfoDic != null)
                        {
                            InitPhyicsServices().ContinueWith(_ =>
                            {
                                LogHelper.Info(JsonConvert.SerializeObject(_DeviceInfoDic), "devicelist");
                            });
                        }
                    }
                    else
                    {
                        NewUpdateDeviceList(0);
                        if (_DeviceInfoDic != null)
                        {
                            InitPhyicsServices().ContinueWith(_ =>
                            {
                                LogHelper.Info(JsonConvert.SerializeObject(_DeviceInfoDic), "devicelist");
                            });
                        }
                    }
                    // The device upload runs on both sub-paths.
                    new ConfigInfoService().UploadDeviceConfig();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadDevice err", ex,"",false);
            }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        /// <param name="remarkList"></param>
        private void LoadBillRemark(List<ConfigDataItem> remarkList)
        {
            try
            {
                var dao = new ConfigManager();
                // Selects bill_remark_setconfig the same way LoadDevice(list) selects its item,
                // and a null remarkList likewise ends in the catch.
                var remaobj = remarkList.Where(p => p.configcode == "bill_remark_setconfig").ToList()?.FirstOrDefault();
                var entity = dao.QueryConfigurationInfo(((int)ConfigurationEnums.Remarks).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                // A local row wins, and the remote item supplies only its version. The row is
                // rehomed if it belongs to another branch and then saved, and it is uploaded only
                // when its text is non-empty.
                if (entity != null)
                {
                    _BillRemarkDic = JsonConvert.DeserializeObject<Dictionary<string, BillRemarkEntity>>(entity.configuration) ?? new Dictionary<string, BillRemarkEntity>();
                    if (remarkList != null && remarkList.Count > 0 && remaobj != null && !string.IsNullOrEmpty(remaobj.configvalue))
                    {
                        entity.version = remaobj.version;
                    }
                    if(entity.branchcode != _UserEntity.branchcode)
                    {
                        entity.branchcode = _UserEntity.branchcode;
                        entity.id = 0;
                    }
                    dao.SaveOrUpdate(entity);
                    if (!string.IsNullOrEmpty(entity.configuration))
                    {
                        new ConfigInfoService().UploadRemarksConfig();
                    }
                }
                else
                {
                    // With no local row, the remote text is used when present, otherwise the
                    // shop-level Remarks row. When both are empty nothing is saved or loaded, and
                    // the remark cache stays as it was.
                    entity = new ConfigurationEntity
                    {
                        id = 0,
                        shopcode = _UserEntity.shopcode,
                        type = ((int)ConfigurationEnums.Remarks).ToString()
                    };
                    if (remarkList != null && remarkList.Count > 0 && remaobj != null && !string.IsNullOrEmpty(remaobj.configvalue))
                    {
                        entity.version = remaobj.version;
                        entity.configuration = remaobj.configvalue;
                    }
                    else
                    {
                        // This two-argument query has no branch code and serves as a shop-wide
                        // fallback.
                        var shopLevelConfig = dao.QueryConfigurationInfo(((int)ConfigurationEnums.Remarks).ToString(), _UserEntity.shopcode);
                        if (shopLevelConfig != null)
                        {
                            entity.configuration = shopLevelConfig.configuration;
                        }
                    }

                    if (!string.IsNullOrEmpty(entity.configuration))
                    {
                        entity.branchcode = _UserEntity.branchcode;
                        entity.uploadstate = "1";
                        dao.SaveOrUpdate(entity);
                        _BillRemarkDic = JsonConvert.DeserializeObject<Dictionary<string, BillRemarkEntity>>(entity.configuration) ?? new Dictionary<string, BillRemarkEntity>();
                        new ConfigInfoService().UploadRemarksConfig();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadBillRemark err", ex,"",false);
            }
        }


        /// <summary>
        /// 配置中心设置
        /// </summary>
        /// <param name="settingList"></param>
        private void LoadSettings(List<ConfigDataItem> settingList)
        {
            try
            {
                var configDao = new ConfigManager();
                // The ?? gives an empty item when no pos_setconfig entry exists, so setObj is
                // never null below; a null settingList still throws on Where and ends in the
                // catch.
                var setObj = settingList.Where(p => p.configcode == "pos_setconfig").FirstOrDefault() ?? new ConfigDataItem();
                ConfigurationEntity config = new ConfigurationEntity();
                config = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (config != null)
                {
                    // A local row replaces the cache as stored, without CheckSetting, so codes
                    // added to the enums since it was saved are not added here.
                    _SettingDic = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(config.configuration);
                    if (setObj != null && !string.IsNullOrEmpty(setObj.configvalue))
                    {
                        config.version = setObj.version;
                    }
                    if(config.branchcode != _UserEntity.branchcode)
                    {
                        config.id = 0;
                        config.branchcode = _UserEntity.branchcode;
                    }
                    configDao.SaveOrUpdate(config);
                    if (!string.IsNullOrEmpty(config.configuration))
                    {
                        var list = new List<string>();
                        list.Add(((int)ConfigurationEnums.Settings).ToString());
                        new ConfigInfoService().UploadConfig(list);
                    }
                }
                else
                {
                    config = new ConfigurationEntity
                    {
                        id = 0,
                        shopcode = _UserEntity.shopcode,
                        type = ((int)ConfigurationEnums.Settings).ToString()
                    };
                    // With no local row, the cache starts from defaults and is overlaid with
                    // values from the remote item or the shop-level row. Each key is matched
                    // against the groups in order (shortcut, common, payment, message), regardless
                    // of which group it came from; keys found in no group are dropped. For
                    // example, a remote auto_launch of "1" lands in the common group if its
                    // defaults contain auto_launch.
                    _SettingDic = GetInitSet();
                    config.configuration = JsonConvert.SerializeObject(_SettingDic);
                    config.branchcode = _UserEntity.branchcode;
                    if (settingList != null && settingList.Count > 0 && setObj != null && !string.IsNullOrEmpty(setObj.configvalue))
                    {
                        var settingNewList = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(setObj.configvalue);
                        foreach (var dic in settingNewList)
                        {
                            foreach (var set in dic.Value)
                            {
                                if (_SettingDic[typeof(ShortcutKeyCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(ShortcutKeyCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                }
                                else if (_SettingDic[typeof(CommonCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(CommonCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                }
                                else if (_SettingDic[typeof(PaymentCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(PaymentCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;

                                }
                                else if (_SettingDic[typeof(MessageFlagEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(MessageFlagEnums).Name][set.Key].configvalue = set.Value.configvalue;

                                }
                            }
                        }
                        config.configuration = JsonConvert.SerializeObject(_SettingDic);
                        config.version = setObj.version;
                    }
                    else
                    {
                        var shopLevelConfig = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode);
                        if (shopLevelConfig != null)
                        {
                            var settingNewList = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(shopLevelConfig.configuration);
                            foreach (var dic in settingNewList)
                            {
                                foreach (var set in dic.Value)
                                {
                                    if (_SettingDic[typeof(ShortcutKeyCodeEnums).Name].ContainsKey(set.Key))
                                    {
                                        _SettingDic[typeof(ShortcutKeyCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                    }
                                    else if (_SettingDic[typeof(CommonCodeEnums).Name].ContainsKey(set.Key))
                                    {
                                        _SettingDic[typeof(CommonCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                    }
                                    else if (_SettingDic[typeof(PaymentCodeEnums).Name].ContainsKey(set.Key))
                                    {
                                        _SettingDic[typeof(PaymentCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;

                                    }
                                    else if (_SettingDic[typeof(MessageFlagEnums).Name].ContainsKey(set.Key))
                                    {
                                        _SettingDic[typeof(MessageFlagEnums).Name][set.Key].configvalue = set.Value.configvalue;

                                    }
                                }
                            }
                            config.configuration = JsonConvert.SerializeObject(_SettingDic);
                        }
                    }
                    if (!string.IsNullOrEmpty(config.configuration))
                    {
                        configDao.SaveOrUpdate(config);
                        var list = new List<string>();
                        list.Add(((int)ConfigurationEnums.Settings).ToString());
                        new ConfigInfoService().UploadConfig(list);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSettings err", ex,"",false);
            }
        }

        /// <summary>
        /// 配置中心设置-主题维度
        /// </summary>
        /// <param name="themeSettingList"></param>
        private void LoadThemeSettings(List<ConfigDataItem> themeSettingList)
        {
            try
            {
                var configDao = new ConfigManager();
                // themeSettingList must be non-null. The ?? keeps themeSetObj non-null when no
                // pos_theme_setconfigmg entry exists.
                var themeSetObj = themeSettingList.Where(p => p.configcode == "pos_theme_setconfigmg").FirstOrDefault() ?? new ConfigDataItem();
                var lst = new List<string>();
                ConfigurationEntity configentity;
                configentity = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Theme).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (configentity != null)
                {
                    // The local-row path repeats the parameterless LoadThemeSettings, then takes
                    // the remote version, rehomes the row if needed, saves it and uploads the
                    // Theme type.
                    _ThemeSettingDic = JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(configentity.configuration);
                    CheckThemeSetting();
                    //皮肤背景色默认值
                    if (_ThemeSettingDic.ContainsKey("theme_primary_color") && string.IsNullOrEmpty(_ThemeSettingDic["theme_primary_color"].configvalue) && AppContext.Instance.PackageOrigin != null)
                    {
                        //主题来自安装包
                        dynamic theme = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                        if (theme != null)
                        {
                            _ThemeSettingDic["theme_primary_color"].configvalue = theme.themecolor;
                        }
                    }
                    // Serialized before the version and branch changes, which do not affect the
                    // theme text.
                    configentity.configuration = JsonConvert.SerializeObject(_ThemeSettingDic);
                    if (themeSettingList != null && themeSettingList.Count > 0 && themeSetObj != null && !string.IsNullOrEmpty(themeSetObj.configvalue))
                    {
                        configentity.version = themeSetObj.version;
                    }
                    if(configentity.branchcode != _UserEntity.branchcode)
                    {
                        configentity.id = 0;
                        configentity.branchcode = _UserEntity.branchcode;
                    }
                    configDao.SaveOrUpdate(configentity);
                    lst.Add(((int)ConfigurationEnums.Theme).ToString());
                    new ConfigInfoService().UploadConfig(lst);
                }
                else
                {
                    configentity = new ConfigurationEntity
                    {
                        id = 0,
                        shopcode = _UserEntity.shopcode,
                        branchcode = _UserEntity.branchcode,
                        type = ((int)ConfigurationEnums.Theme).ToString()
                    };
                    // With no local row, defaults are overlaid with remote values or with the
                    // shop-level row. Only codes already present in the defaults take values, so
                    // an extra remote key is ignored. The primary colour then falls back to the
                    // package theme colour if it is still empty.
                    _ThemeSettingDic = GetInitThemeSettting();
                    if (themeSettingList != null && themeSettingList.Count > 0 && themeSetObj != null && !string.IsNullOrEmpty(themeSetObj.configvalue))
                    {
                        var themeSettingNewList = JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(themeSetObj.configvalue);
                        foreach (var set in themeSettingNewList)
                        {
                            if (_ThemeSettingDic.ContainsKey(set.Key))
                            {
                                _ThemeSettingDic[set.Key].configvalue = set.Value.configvalue;
                            }
                        }
                        configentity.version = themeSetObj.version;
                    }
                    else
                    {
                        var shopLevelConfig = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Theme).ToString(), _UserEntity.shopcode);
                        if (shopLevelConfig != null)
                        {
                            var themeSettingNewList = JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(shopLevelConfig.configuration);
                            foreach (var set in themeSettingNewList)
                            {
                                if (_ThemeSettingDic.ContainsKey(set.Key))
                                {
                                    _ThemeSettingDic[set.Key].configvalue = set.Value.configvalue;
                                }
                            }
                        }
                    }
                    configentity.branchcode = _UserEntity.branchcode;

                    //皮肤背景色默认值
                    if (_ThemeSettingDic.ContainsKey("theme_primary_color") && string.IsNullOrEmpty(_ThemeSettingDic["theme_primary_color"].configvalue) && AppContext.Instance.PackageOrigin != null)
                    {
                        //主题来自安装包
                        dynamic theme = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                        if (theme != null)
                        {
                            _ThemeSettingDic["theme_primary_color"].configvalue = theme.themecolor;
                        }
                    }
                    configentity.configuration = JsonConvert.SerializeObject(_ThemeSettingDic);
                    configDao.SaveOrUpdate(configentity);
                    lst.Add(((int)ConfigurationEnums.Theme).ToString());
                    new ConfigInfoService().UploadConfig(lst);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadThemeSettings err", ex,"",false);
            }
        }

        /// <summary>
        /// 只为主机设置使用
        /// </summary>
        /// <param name="settingList"></param>
        private void SaveMainPosLineSettings(List<ConfigDataItem> settingList)
        {
            // Acts only when a local Settings row exists and the remote pos_setconfig value is
            // non-empty. It then overlays the remote values onto the settings already in memory,
            // not onto the row's stored text, and saves them. The row's id and branch code are
            // left as found.
            try
            {
                var configDao = new ConfigManager();
                var setObj = settingList.Where(p => p.configcode == "pos_setconfig").FirstOrDefault() ?? new ConfigDataItem();
                var configentity = new ConfigurationEntity();
                configentity = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Settings).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (configentity != null)
                {
                    if (settingList != null && settingList.Count > 0 && setObj != null && !string.IsNullOrEmpty(setObj.configvalue))
                    {
                        var settingNewList = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, ConfigCenterEntity>>>(setObj.configvalue);
                        foreach (var dic in settingNewList)
                        {
                            foreach (var set in dic.Value)
                            {
                                // Keys are matched against the groups in the same order as in
                                // LoadSettings(list), and unmatched keys are dropped.
                                if (_SettingDic[typeof(ShortcutKeyCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(ShortcutKeyCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                }
                                else if (_SettingDic[typeof(CommonCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(CommonCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                }
                                else if (_SettingDic[typeof(PaymentCodeEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(PaymentCodeEnums).Name][set.Key].configvalue = set.Value.configvalue;

                                }
                                else if (_SettingDic[typeof(MessageFlagEnums).Name].ContainsKey(set.Key))
                                {
                                    _SettingDic[typeof(MessageFlagEnums).Name][set.Key].configvalue = set.Value.configvalue;
                                }
                            }
                        }
                        configentity.configuration = JsonConvert.SerializeObject(_SettingDic);
                        configentity.version = setObj.version;
                        configDao.SaveOrUpdate(configentity);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveMainPosLineSettings err", ex,"",false);
            }
        }
        /// <summary>
        /// The theme counterpart of SaveMainPosLineSettings. With a local row, remote values
        /// overwrite matching cached codes and set the version. The branch code is then set to the
        /// user's while the id is kept, the primary colour falls back to the package value, and the
        /// row is saved even without remote data.
        /// </summary>
        private void SaveMainPosLineThemeSettings(List<ConfigDataItem> themeSettingList)
        {
            try
            {
                var configDao = new ConfigManager();
                var themeSetObj = themeSettingList.Where(p => p.configcode == "pos_theme_setconfigmg").FirstOrDefault() ?? new ConfigDataItem();
                var lst = new List<string>();
                ConfigurationEntity configentity;
                configentity = configDao.QueryConfigurationInfo(((int)ConfigurationEnums.Theme).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (configentity != null)
                {
                    if (themeSettingList != null && themeSettingList.Count > 0 && themeSetObj != null && !string.IsNullOrEmpty(themeSetObj.configvalue))
                    {
                        foreach (var set in JsonConvert.DeserializeObject<Dictionary<string, ConfigCenterEntity>>(themeSetObj.configvalue))
                        {
                            if (_ThemeSettingDic.ContainsKey(set.Key))
                            {
                                _ThemeSettingDic[set.Key].configvalue = set.Value.configvalue;
                            }
                        }
                        configentity.version = themeSetObj.version;
                    }

                    configentity.branchcode = _UserEntity.branchcode;

                    //皮肤背景色默认值
                    if (_ThemeSettingDic.ContainsKey("theme_primary_color") && string.IsNullOrEmpty(_ThemeSettingDic["theme_primary_color"].configvalue) && AppContext.Instance.PackageOrigin != null)
                    {
                        //主题来自安装包
                        dynamic theme = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                        if (theme != null)
                        {
                            _ThemeSettingDic["theme_primary_color"].configvalue = theme.themecolor;
                        }
                    }
                    configentity.configuration = JsonConvert.SerializeObject(_ThemeSettingDic);
                    configDao.SaveOrUpdate(configentity);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveMainPosLineThemeSettings err", ex,"",false);
            }
        }
        /// <summary>
        /// Acts only on a non-empty remote device_setconfig value. That value replaces the device
        /// cache entirely; local records are not merged in.
        /// </summary>
        private void SaveMainPosLineDevice(List<ConfigDataItem> deviceList)
        {
            try
            {
                var devicedao = new ConfigManager();
                var deviceobj = deviceList.Where(p => p.configcode == "device_setconfig").ToList()?.FirstOrDefault();
                ConfigurationEntity queryobj = new ConfigurationEntity();
                queryobj = devicedao.QueryConfigurationInfo(((int)ConfigurationEnums.Device).ToString(), _UserEntity.shopcode, _UserEntity.branchcode);
                if (deviceobj != null && !string.IsNullOrEmpty(deviceobj.configvalue))
                {
                    if (queryobj == null)
                    {
                        queryobj = new ConfigurationEntity
                        {
                            id = 0,
                            shopcode = _UserEntity.shopcode,
                            branchcode = _UserEntity.branchcode,
                            type = ((int)ConfigurationEnums.Device).ToString()
                        };
                    }

                    _DeviceInfoDic = JsonConvert.DeserializeObject<Dictionary<string, DeviceInstance>>(deviceobj.configvalue);

                    // Only records with linktype "5" are kept before saving and opening hardware;
                    // three remote devices of which one has linktype "5" leave one record. A
                    // missing local row is created for this shop and branch, while an existing row
                    // keeps its branch code.
                    _DeviceInfoDic = _DeviceInfoDic.Where(t => t.Value.linktype == "5").ToDictionary(t => t.Key, t => t.Value);
                    queryobj.configuration = JsonConvert.SerializeObject(_DeviceInfoDic);

                    queryobj.uploadstate = "1";
                    queryobj.version = deviceobj.version;
                    devicedao.SaveOrUpdate(queryobj);
                    if (_DeviceInfoDic != null)
                    {
                        // The hardware is opened in the background as in the other loaders, and
                        // the log runs when that task ends.
                        InitPhyicsServices().ContinueWith(_ =>
                        {
                            LogHelper.Info(JsonConvert.SerializeObject(_DeviceInfoDic), "devicelist");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveMainPosLineDevice err", ex,"",false);
            }
        }
        /// <summary>
        /// 主站配置保存
        /// </summary>
        public void MainPosConfig()
        {
            // Settings are reloaded and saved before the theme row. Neither call handles errors
            // here, so an exception in the first one prevents the second.
            SaveMainPosSettings();
            SaveThemeSettings();
        }
        /// <summary>
        /// 主设备配置集合
        /// </summary>
        /// <param name="list"></param>
        public void SaveMainPosConfig(List<ConfigDataItem> list)
        {
            // Devices, then settings, then theme. Each step catches its own errors, so the later
            // steps run even if an earlier one fails.
            SaveMainPosLineDevice(list);
            SaveMainPosLineSettings(list);
            SaveMainPosLineThemeSettings(list);
        }

    }
}
