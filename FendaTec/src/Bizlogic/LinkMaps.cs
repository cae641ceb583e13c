/*
 * Keeps one terminal's bill remark templates, device configuration, settings-center groups and
 * theme settings in memory, and persists each as JSON through ConfigInfoEntityManager. Init must
 * run before anything else: it builds the two scope keys that every read and write uses, then
 * loads each store. Each store is a dictionary keyed by scope and saved whole under its own config
 * key, so entries written for other shops, branches or devices survive a save. Loaded settings are
 * reconciled against enum members carrying ConfigCenterAttribute, and most groups are filtered by
 * the current industry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Dao.DbManagers;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Services.Common;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    class LinkMaps
    {
        /// <summary>
        /// Scope key for device configuration and the four settings groups; empty until Init runs,
        /// so calls made before Init read and write under the empty key.
        /// </summary>
        string rangecode = string.Empty;
        /// <summary>
        /// Config keys under which each whole scope-keyed dictionary is stored as one JSON string.
        /// </summary>
        string remarkkey = "billramarksmg";
        string devicekey = "device_configinfomg";
        string setkey = "setconfigmg";
        string themesetkey = "theme_setconfigmg";
        /// <summary>
        /// Upper limit on remark templates within one branch scope; SaveBillRemark refuses to add
        /// beyond it but still allows edits.
        /// </summary>
        int max = 5;
        /// <summary>
        /// Like rangecode but with the branch code added; bill remarks and theme settings are
        /// scoped by this key.
        /// </summary>
        string branchrangecode = string.Empty;//带分店code
        /// <summary>
        /// The full stored dictionary across all scopes; _BillRemarks is the entry for
        /// branchrangecode, and both are rewritten together on save.
        /// </summary>
        Dictionary<string, List<BillRemarkEntity>> _BillRemarksDic = new Dictionary<string, List<BillRemarkEntity>>();
        List<BillRemarkEntity> _BillRemarks = new List<BillRemarkEntity>();
        Dictionary<string, List<DeviceConfigEntity>> _DeviceConfig = new Dictionary<string, List<DeviceConfigEntity>>();

        UserEntity _user;
        /// <summary>
        /// All scopes' settings as loaded; _Settings below is the entry for rangecode, and
        /// UpdateSettings writes it back into this dictionary.
        /// </summary>
        Dictionary<string, SettingsEntity> _SettingDic = new Dictionary<string, SettingsEntity>();
        Dictionary<string, List<ConfigCenterEntity>> _ThemeSettingDic = new Dictionary<string, List<ConfigCenterEntity>>();
        SettingsEntity _Settings = new SettingsEntity();
        List<ConfigCenterEntity> _ThemeSetting = new List<ConfigCenterEntity>();
        /// <summary>
        /// Industry used to pick the matching ConfigCenterAttribute for the common, payment and
        /// message groups; it keeps its previous value (the enum default on a new instance) when
        /// Init gets an undefined number.
        /// </summary>
        IndustryEnums industry;
        public void Init(UserEntity entity)
        {
            // Uses the application's product code as the industry number.
            Init(entity, AppContext.Instance.Productcode);
        }
        public void Init(UserEntity entity, string industry)
        {
            int sindustry;
            // A non-numeric string leaves sindustry at 0, which is then accepted only if 0 is a
            // defined IndustryEnums value.
            int.TryParse(industry, out sindustry);
            //使用定义的枚举值
            if (Enum.IsDefined(typeof(IndustryEnums), sindustry))
            {
                this.industry = (IndustryEnums)Enum.ToObject(typeof(IndustryEnums), sindustry);
            }

            _user = entity;
            // For example, servercode "s1", shopcode "p2", branchcode "b3" and device code "d4"
            // give "default_s1_p2_d4" here and "default_s1_p2_b3_d4" on the next line.
            rangecode = "default_" + entity.servercode + "_" + entity.shopcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode;
            branchrangecode = "default_" + entity.servercode + "_" + entity.shopcode + "_" + entity.branchcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode;

            // Order matters: the scope keys above must exist before any load, and LoadAutoLancuch
            // reads _Settings.common, so it has to run after LoadSettings.
            LoadBillRemarks();
            GetDeviceConfigs();
            LoadSettings();
            LoadThemeSetting();
            LoadAutoLancuch();
        }

        #region 添加修改删除备注
        /// <summary>
        /// Returns an empty string on success or a message when a new template would exceed max.
        /// The caller's object itself is stored when new, and its guid is filled in if missing, so
        /// the caller sees the generated guid.
        /// </summary>
        public string SaveBillRemark(BillRemarkEntity remark)
        {
            if (string.IsNullOrEmpty(remark.guid))
            {
                remark.guid = Guid.NewGuid().ToString();
            }
            var entity = _BillRemarks.Find(i => i.guid == remark.guid);
            if (entity == null)
            {
                // With 5 templates already stored, a sixth new guid is rejected here, while
                // editing any of the 5 still succeeds.
                if (_BillRemarks.Count >= max)
                {
                    return "添加失败，模板达到上限！";
                }
                _BillRemarks.Add(remark);
            }
            else
            {
                // Only the remark text of an existing template changes; other fields on the passed
                // object are ignored.
                entity.remark = remark.remark;
            }
            SaveToCache();
            return "";
        }
        /// <summary>
        /// Unknown guids are ignored and nothing is written.
        /// </summary>
        public void DeleteRemark(string guid)
        {
            var entity = _BillRemarks.Find(i => i.guid == guid);
            if (entity != null)
            {
                _BillRemarks.Remove(entity);
                SaveToCache();
            }
        }
        /// <summary>
        /// Returns the live list, so changes made through it reach storage only on the next
        /// SaveToCache.
        /// </summary>
        public List<BillRemarkEntity> GetBillRemarks()
        {
            return _BillRemarks;
        }
        /// <summary>
        /// Puts the current branch's list back into the full dictionary and writes the whole
        /// dictionary, keeping other branches' templates intact.
        /// </summary>
        private void SaveToCache()
        {
            // After a load the entry and _BillRemarks are usually the same list; the assignment
            // matters when this branch had no entry yet.
            if (_BillRemarksDic.ContainsKey(branchrangecode))
                _BillRemarksDic[branchrangecode] = _BillRemarks;
            else
                _BillRemarksDic.Add(branchrangecode, _BillRemarks);

            ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
            configManager.SetConfig(remarkkey, Newtonsoft.Json.JsonConvert.SerializeObject(_BillRemarksDic));
        }
        private void LoadBillRemarks()
        {
            try
            {
                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                string str = configManager.GetConfig(remarkkey);
                // A missing or empty stored value deserializes to null, hence the fallback to an
                // empty dictionary.
                _BillRemarksDic = JsonConvert.DeserializeObject<Dictionary<string, List<BillRemarkEntity>>>(str) ?? new Dictionary<string, List<BillRemarkEntity>>();
                if (_BillRemarksDic.ContainsKey(branchrangecode))
                {
                    _BillRemarks = _BillRemarksDic[branchrangecode];
                }
                else
                {
                    _BillRemarks = new List<BillRemarkEntity>();
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadBillRemarks err", ex);
                _BillRemarksDic = new Dictionary<string, List<BillRemarkEntity>>();
                _BillRemarks = new List<BillRemarkEntity>();
            }
        }
        #endregion

        #region 设备配置
        /// <summary>
        /// Returns an unsaved empty list when this device scope has nothing stored; changes to that
        /// list are lost unless passed to SaveDeviceConfig.
        /// </summary>
        public List<DeviceConfigEntity> GetDeviceConfig()
        {
            if (_DeviceConfig.ContainsKey(rangecode))
            {
                return _DeviceConfig[rangecode];
            }
            return new List<DeviceConfigEntity>();
        }

        /// <summary>
        /// Replaces this scope's list with the caller's list and writes the whole dictionary. It
        /// has no try/catch, so serialization or storage errors reach the caller.
        /// </summary>
        public void SaveDeviceConfig(List<DeviceConfigEntity> lst)
        {
            if (_DeviceConfig.ContainsKey(rangecode))
                _DeviceConfig[rangecode] = lst;
            else
                _DeviceConfig.Add(rangecode, lst);

            ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
            configManager.SetConfig(devicekey, Newtonsoft.Json.JsonConvert.SerializeObject(_DeviceConfig));
        }
        /// <summary>
        /// Loads all scopes' device configs; a read or parse failure is logged and leaves an empty
        /// dictionary.
        /// </summary>
        private void GetDeviceConfigs()
        {
            try
            {
                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                string str = configManager.GetConfig(devicekey);
                _DeviceConfig = JsonConvert.DeserializeObject<Dictionary<string, List<DeviceConfigEntity>>>(str)
                    ?? new Dictionary<string, List<DeviceConfigEntity>>();
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetConfigLocal err", ex);
                _DeviceConfig = new Dictionary<string, List<DeviceConfigEntity>>();
            }
        }
        #endregion

        #region 设置中心
        /// <summary>
        /// Flattens the groups in a fixed order: shortcut keys, common, payment, message, then
        /// theme entries.
        /// </summary>
        public List<ConfigCenterEntity> GetSettings()
        {
            List<ConfigCenterEntity> lst = new List<ConfigCenterEntity>();
            lst.AddRange(_Settings.shortcutkey);
            lst.AddRange(_Settings.common);
            lst.AddRange(_Settings.payment);
            lst.AddRange(_Settings.message);
            lst.AddRange(_ThemeSetting);
            return lst;
        }
        /// <summary>
        /// Finds the group from which enum declares the code; any code outside the first three
        /// enums is looked up in the message group. If no entry matches there, the code is handed
        /// to the theme list, which creates it when absent, so this always returns true.
        /// </summary>
        public bool UpdateSettings(string code, string value)
        {
            ConfigCenterEntity entity;
            if (Enum.GetNames(typeof(ShortcutKeyCodeEnums)).ToList().Contains(code))
            {
                entity = _Settings.shortcutkey.Find(i => i.configcode == code);
            }
            else if (Enum.GetNames(typeof(CommonCodeEnums)).ToList().Contains(code))
            {
                entity = _Settings.common.Find(i => i.configcode == code);
            }
            else if (Enum.GetNames(typeof(PaymentCodeEnums)).ToList().Contains(code))
            {
                entity = _Settings.payment.Find(i => i.configcode == code);
            }
            else
            {
                entity = _Settings.message.Find(i => i.configcode == code);
            }
            // A code declared in CommonCodeEnums but hidden for this industry is not in
            // _Settings.common, so it lands in the theme list instead.
            if (entity == null)
            {
                return UpdateThemeSetting(code, value);
            }
            entity.configvalue = value;
            UpdateSettings();
            return true;
        }
        /// <summary>
        /// Updates or appends a theme entry; appended entries get a placeholder name because no
        /// attribute is looked up for them.
        /// </summary>
        private bool UpdateThemeSetting(string code, string value)
        {
            var entity = _ThemeSetting.Find(i => i.configcode == code);
            if (entity == null)
            {
                ConfigCenterEntity param = new ConfigCenterEntity();
                param.configcode = code;
                param.configvalue = value;
                param.configname = "???";
                _ThemeSetting.Add(param);
                entity = param;
            }
            entity.configvalue = value;
            UpdateThemeSettings();
            return true;
        }

        /// <summary>
        /// Any type other than "0" to "3" does nothing and nothing is saved.
        /// </summary>
        public void ResetSetting(string type)
        {
            if ("0".Equals(type)) // 快捷键
            {
                ResetShortcutKey();
            }
            else if ("1".Equals(type)) // 收款设置
            {
                ResetPayment();
            }
            else if ("2".Equals(type)) // 常用设置
            {
                ResetCommon();
            }
            else if ("3".Equals(type)) // 提醒设置
            {
                ResetMessage();
            }
        }
        /// <summary>
        /// Loads this branch's theme list, then adds defaults for every ThemeFlagEnums member
        /// missing from it and saves only when something was missing.
        /// </summary>
        private void LoadThemeSetting()
        {
            try
            {
                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                string str = configManager.GetConfig(themesetkey);
                _ThemeSettingDic = JsonConvert.DeserializeObject<Dictionary<string, List<ConfigCenterEntity>>>(str) ?? new Dictionary<string, List<ConfigCenterEntity>>();
                if (_ThemeSettingDic.ContainsKey(branchrangecode))
                {
                    _ThemeSetting = _ThemeSettingDic[branchrangecode];
                }
                else
                {
                    _ThemeSetting = new List<ConfigCenterEntity>();
                }

            }
            catch (Exception ex)
            {
                // A read failure leaves an empty list, so CheckTheme below refills it with every
                // attributed default.
                LogHelper.Error("LoadSettings err", ex);
                _ThemeSettingDic = new Dictionary<string, List<ConfigCenterEntity>>();
                _ThemeSetting = new List<ConfigCenterEntity>();
            }

            try
            {
                bool theme = CheckTheme();//主题
                if (theme)
                {
                    UpdateThemeSettings();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSettings err", ex);
            }
        }
        /// <summary>
        /// Replaces the stored auto_launch value with what UpdateLocalSettingService reports and
        /// saves, so the settings screen shows the machine's actual state. Nothing happens when
        /// auto_launch is absent from the common group, for example when it is hidden for this
        /// industry.
        /// </summary>
        private void LoadAutoLancuch()
        {
            //读取自动启动配置，跟实际一致
            var autoEntity = _Settings.common.Find(i => i.configcode == CommonCodeEnums.auto_launch.ToString());
            if (autoEntity != null)
            {
                var v = new UpdateLocalSettingService().GetAutoLaunch();
                autoEntity.configvalue = v;
                UpdateSettings();
            }
        }
        /// <summary>
        /// Loads this device scope's settings, then reconciles each group with its enum and saves
        /// once if any group gained entries.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                string str = configManager.GetConfig(setkey);
                _SettingDic = JsonConvert.DeserializeObject<Dictionary<string, SettingsEntity>>(str) ?? new Dictionary<string, SettingsEntity>();
                if (_SettingDic.ContainsKey(rangecode))
                {
                    _Settings = _SettingDic[rangecode];
                }
                else
                {
                    _Settings = new SettingsEntity();
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSettings err", ex);
                _SettingDic = new Dictionary<string, SettingsEntity>();
                _Settings = new SettingsEntity();
            }

            try
            {
                // Each check is called into its own variable first so all four run; a combined ||
                // expression would stop after the first true and skip the rest.
                bool shortcut = CheckShortcutKey();
                bool common = CheckCommonSetting();
                bool payment = CheckPayment();
                bool message = CheckMessage();
                if (shortcut || common || payment || message)
                    UpdateSettings();
            }
            catch (Exception ex)
            {
                LogHelper.Error("LoadSettings err", ex);
            }
        }
        /// <summary>
        /// Adds a default entry for every ShortcutKeyCodeEnums name not yet stored, using the
        /// member's first ConfigCenterAttribute with no industry filter. Stored codes that no
        /// longer exist in the enum are kept. It returns true whenever a name was missing, even if
        /// that member has no attribute and nothing was added.
        /// </summary>
        private bool CheckShortcutKey()
        {
            List<string> enums = Enum.GetNames(typeof(ShortcutKeyCodeEnums)).ToList();
            List<string> datas = _Settings.shortcutkey.Select(i => i.configcode).ToList();
            List<string> diffs = enums.Except(datas).ToList();

            if (diffs.Count == 0)
            {
                return false;
            }
            diffs.ForEach(i =>
            {
                object[] attrs = Enum.Parse(typeof(ShortcutKeyCodeEnums), i).GetType().
                   GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    ConfigCenterEntity param = new ConfigCenterEntity();
                    param.configname = ((ConfigCenterAttribute)attrs[0]).name;
                    param.configvalue = ((ConfigCenterAttribute)attrs[0]).value;
                    param.configcode = i;
                    _Settings.shortcutkey.Add(param);
                }
            });
            return true;
        }
        /// <summary>
        /// Brings the common group in line with the names GetEnumnames lists for this industry:
        /// stored codes not on that list are removed, and missing ones are added with the
        /// attribute's default. For example, stored {a, b, x} against visible {a, b, c} removes x,
        /// adds c and returns true. Removals alone leave the result false, so they reach storage
        /// with the next UpdateSettings call.
        /// </summary>
        private bool CheckCommonSetting()
        {
            List<string> enums = GetEnumnames(typeof(CommonCodeEnums));
            List<string> datas = _Settings.common.Select(i => i.configcode).ToList();
            List<string> diffs = enums.Except(datas).ToList();
            List<string> remove = datas.Except(enums).ToList();
            _Settings.common.RemoveAll(i => remove.Contains(i.configcode));
            if (diffs.Count == 0)
            {
                return false;
            }
            diffs.ForEach(i =>
            {
                object[] attrs = Enum.Parse(typeof(CommonCodeEnums), i).GetType().
                   GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    // A member may carry several attributes; the first one whose industry matches
                    // is used, and none matching means no entry.
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = i;
                        _Settings.common.Add(param);
                    }
                }
            });
            return true;
        }
        /// <summary>
        /// Lists the enum names that have a ConfigCenterAttribute for the current industry with
        /// show set. On an exception the error is logged and the names gathered so far are
        /// returned, which can shorten the list and make the checks remove stored entries.
        /// </summary>
        private List<string> GetEnumnames(Type type)
        {
            List<string> enums1 = new List<string>();
            try
            {
                Enum.GetNames(type).ToList().ForEach(i =>
                {
                    object[] attrs = Enum.Parse(type, i).GetType().GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                    if (attrs.Length > 0)
                    {
                        var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                        if (info != null && info.show)
                        {
                            enums1.Add(i);
                        }
                    }
                });
            }
            catch(Exception ex)
            {
                LogHelper.Error("GetEnumnames err", ex);
            }
            return enums1;
        }
        /// <summary>
        /// Same reconciliation as CheckCommonSetting, applied to the payment group and
        /// PaymentCodeEnums.
        /// </summary>
        private bool CheckPayment()
        {
            List<string> enums = GetEnumnames(typeof(PaymentCodeEnums));
            List<string> datas = _Settings.payment.Select(i => i.configcode).ToList();
            List<string> diffs = enums.Except(datas).ToList();
            List<string> remove = datas.Except(enums).ToList();
            _Settings.payment.RemoveAll(i => remove.Contains(i.configcode));
            if (diffs.Count == 0)
            {
                return false;
            }
            diffs.ForEach(i =>
            {
                object[] attrs = Enum.Parse(typeof(PaymentCodeEnums), i).GetType().
                   GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = i;
                        _Settings.payment.Add(param);
                    }
                }
            });
            return true;
        }
        /// <summary>
        /// Same reconciliation as CheckCommonSetting, applied to the message group and
        /// MessageFlagEnums.
        /// </summary>
        private bool CheckMessage()
        {
            List<string> enums = GetEnumnames(typeof(MessageFlagEnums));
            List<string> datas = _Settings.message.Select(i => i.configcode).ToList();
            List<string> diffs = enums.Except(datas).ToList();
            List<string> remove = datas.Except(enums).ToList();
            _Settings.message.RemoveAll(i => remove.Contains(i.configcode));
            if (diffs.Count == 0)
            {
                return false;
            }
            diffs.ForEach(i =>
            {
                object[] attrs = Enum.Parse(typeof(MessageFlagEnums), i).GetType().
                   GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = i;
                        _Settings.message.Add(param);
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Adds defaults for missing ThemeFlagEnums names from each member's first attribute,
        /// without industry filtering or removal of stale codes. Entries created by
        /// UpdateThemeSetting for other codes are therefore kept.
        /// </summary>
        private bool CheckTheme()
        {
            List<string> enums = Enum.GetNames(typeof(ThemeFlagEnums)).ToList();
            List<string> datas = _ThemeSetting.Select(i => i.configcode).ToList();
            List<string> diffs = enums.Except(datas).ToList();

            if (diffs.Count == 0)
            {
                return false;
            }
            diffs.ForEach(i =>
            {
                object[] attrs = Enum.Parse(typeof(ThemeFlagEnums), i).GetType().
                   GetField(i).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    ConfigCenterEntity param = new ConfigCenterEntity();
                    param.configname = ((ConfigCenterAttribute)attrs[0]).name;
                    param.configvalue = ((ConfigCenterAttribute)attrs[0]).value;
                    param.configcode = i;
                    _ThemeSetting.Add(param);
                }
            });
            return true;
        }
        /// <summary>
        /// Rebuilds the shortcut group from scratch with every attributed member's default,
        /// discarding all stored values, including codes that are no longer in the enum.
        /// </summary>
        private void ResetShortcutKey()
        {
            List<ConfigCenterEntity> lst = new List<ConfigCenterEntity>();
            foreach (ShortcutKeyCodeEnums value in Enum.GetValues(typeof(ShortcutKeyCodeEnums)))
            {
                object[] attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    ConfigCenterEntity param = new ConfigCenterEntity();
                    param.configname = ((ConfigCenterAttribute)attrs[0]).name;
                    param.configvalue = ((ConfigCenterAttribute)attrs[0]).value;
                    param.configcode = value.ToString();
                    lst.Add(param);
                }
            }
            _Settings.shortcutkey = lst;
            UpdateSettings();
        }
        /// <summary>
        /// Restores defaults only for stored shortcut entries whose codes are in edits and are
        /// defined in ShortcutKeyCodeEnums; codes in edits that are not stored are skipped. It
        /// saves even when nothing matched.
        /// </summary>
        public void ResetShortcutKeyPart(List<string> edits)
        {
            var remove = _Settings.shortcutkey.FindAll(i => edits.Contains(i.configcode) && Enum.IsDefined(typeof(ShortcutKeyCodeEnums), i.configcode));
            remove.ForEach(i =>
            {
                ShortcutKeyCodeEnums code = (ShortcutKeyCodeEnums)Enum.Parse(typeof(ShortcutKeyCodeEnums), i.configcode);
                // Takes the first attribute on the member (inherit false) and uses its default
                // value.
                i.configvalue = ((ConfigCenterAttribute)code.GetType().GetField(code.ToString())?.GetCustomAttributes(typeof(ConfigCenterAttribute), false)[0]).value;
            });
            UpdateSettings();
        }
        /// <summary>
        /// Rebuilds the common group from this industry's visible defaults, then re-reads
        /// auto_launch so a reset keeps the machine's real auto-start state rather than the
        /// attribute default.
        /// </summary>
        private void ResetCommon()
        {
            List<ConfigCenterEntity> lst = new List<ConfigCenterEntity>();
            foreach (CommonCodeEnums value in Enum.GetValues(typeof(CommonCodeEnums)))
            {
                object[] attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = value.ToString();
                        lst.Add(param);
                    }
                }
            }
            _Settings.common = lst;
            // LoadAutoLancuch saves on its own when auto_launch exists, so the following
            // UpdateSettings writes a second time with the same data.
            LoadAutoLancuch();
            UpdateSettings();
        }
        /// <summary>
        /// Rebuilds the payment group from this industry's visible defaults, dropping every stored
        /// value.
        /// </summary>
        private void ResetPayment()
        {
            List<ConfigCenterEntity> lst = new List<ConfigCenterEntity>();
            foreach (PaymentCodeEnums value in Enum.GetValues(typeof(PaymentCodeEnums)))
            {
                object[] attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = value.ToString();
                        lst.Add(param);
                    }
                }
            }
            _Settings.payment = lst;
            UpdateSettings();
        }
        /// <summary>
        /// Rebuilds the message group from this industry's visible defaults, dropping every stored
        /// value.
        /// </summary>
        private void ResetMessage()
        {
            List<ConfigCenterEntity> lst = new List<ConfigCenterEntity>();
            foreach (MessageFlagEnums value in Enum.GetValues(typeof(MessageFlagEnums)))
            {
                object[] attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(ConfigCenterAttribute), true);
                if (attrs.Length > 0)
                {
                    var info = ((ConfigCenterAttribute[])attrs).FirstOrDefault(x => x.industry == industry);
                    if (info != null && info.show)
                    {
                        ConfigCenterEntity param = new ConfigCenterEntity();
                        param.configname = info.name;
                        param.configvalue = info.value;
                        param.configcode = value.ToString();
                        lst.Add(param);
                    }
                }
            }
            _Settings.message = lst;
            UpdateSettings();
        }
        /// <summary>
        /// Writes _Settings back under rangecode and saves the whole dictionary. Failures are only
        /// logged, so callers such as UpdateSettings(code, value) still report success.
        /// </summary>
        private void UpdateSettings()
        {
            try
            {
                if (_SettingDic.ContainsKey(rangecode))
                    _SettingDic[rangecode] = _Settings;
                else
                    _SettingDic.Add(rangecode, _Settings);

                JsonSerializerSettings set = new JsonSerializerSettings();
                // Null properties are left out of the JSON rather than written as null.
                set.NullValueHandling = NullValueHandling.Ignore;

                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                configManager.SetConfig(setkey, Newtonsoft.Json.JsonConvert.SerializeObject(_SettingDic, Formatting.None, set));
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateSettings err", ex);
            }
        }
        /// <summary>
        /// Theme counterpart of UpdateSettings, scoped by branchrangecode and serialized without
        /// the null-ignoring option; failures are likewise logged and swallowed.
        /// </summary>
        private void UpdateThemeSettings()
        {
            try
            {
                if (_ThemeSettingDic.ContainsKey(branchrangecode))
                    _ThemeSettingDic[branchrangecode] = _ThemeSetting;
                else
                    _ThemeSettingDic.Add(branchrangecode, _ThemeSetting);

                ConfigInfoEntityManager configManager = new ConfigInfoEntityManager();
                configManager.SetConfig(themesetkey, Newtonsoft.Json.JsonConvert.SerializeObject(_ThemeSettingDic));
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateSettings err", ex);
            }
        }
        #endregion
    }
}
