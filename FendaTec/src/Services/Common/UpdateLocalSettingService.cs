/*
 * Applies a batch of local setting changes sent as setkeys. Some config codes first trigger side
 * effects: the Windows auto-launch registry entry, the customer display, the AI trigger mode, and
 * closing the Kerong payment link when its port changes. Every setting, including those handled
 * specially, is then stored through ILinkMaps.UpdateSettings. On the main POS, unless the call is
 * marked as a login-time change, config keys "3" and "4" are uploaded. The "hassetting" cache flag
 * is set to "1" in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Pay.Kerong;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    /// <summary>
    ///     更改用户设置，不包含最近使用数等
    /// </summary>
    [ServiceMapper(Mapper = "updateLocalSetting")]
    internal class UpdateLocalSettingService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult UpdateLocalSetting(dynamic obj)
        {
            // A missing isloginmodify becomes "", which counts as not a login change in the
            // main-POS check below.
            var isloginmodify = ((string) obj.isloginmodify)??"";

            // setkeys must be present and convertible to a list of SckeyRev, otherwise this line
            // throws before anything is applied.
            var settingList =((List<SckeyRev>)obj.setkeys.ToObject<List<SckeyRev>>());

            LogHelper.Info("UpdateLocalSetting " + Newtonsoft.Json.JsonConvert.SerializeObject(settingList), "UpdateLocalSetting", false);

            if (settingList.Any())
            {
                foreach (var setting in settingList)
                {
                    if ("auto_launch".Equals(setting.configcode))//开机自启动
                    {
                        SetAutoLaunch(setting.configvalue);
                    }
                    //是否显示客显屏
                    if ("subscreen_display".Equals(setting.configcode))
                    {
                        ShowSecondScreen(setting.configvalue);
                    }

                    //AI触发方式
                    if ("ai_trigger_mode".Equals(setting.configcode))
                    {
                        AppContext.Instance.AiTriggerMode = setting.configvalue.ToInt(5);
                    }              

                    //客融配置变化,先关闭
                    if ("cashier_f8_port" .Equals(setting.configcode))
                    {
                        // The Kerong connection is closed before the new port is stored on the
                        // line below.
                        KerongPayUtils.Close();
                    }


                    // Settings are persisted one at a time, after their side effects, so an
                    // exception in an earlier side effect stops the later settings from being
                    // stored.
                    RootFac.Root.GetService<ILinkMaps>().UpdateSettings(setting.configcode, setting.configvalue);
                }
            }

            // Only the main POS uploads, and only for changes that were not made at login.
            if (RuntimeContext.Instance.IsMainPos && isloginmodify != "1")
            {
                //这里暂时只上传2个，以后发现有1个不一样就得全部上传
                var keys = new List<string>();
                keys.Add(3.ToString());
                keys.Add(4.ToString());
                new ConfigInfoService().UploadConfig(keys);
                new ConfigInfoEntityManager().SetDataToCache("hassetting","1");
            }
            new ConfigInfoEntityManager().SetDataToCache("hassetting","1");
            return new ServiceResult
            {
                IsSuccess = true
            };
        }

        /// <summary>
        /// Writes the Run entry under HKEY_LOCAL_MACHINE: "1" stores the executable path and "0"
        /// stores an empty string rather than deleting the value. Other values still open the key
        /// but change nothing, and registry errors are logged and swallowed.
        /// </summary>
        public void SetAutoLaunch(string str)
        {
            try
            {
                var appPath = Application.ExecutablePath;
                var userKey = Microsoft.Win32.Registry.LocalMachine;

                Microsoft.Win32.RegistryKey key = userKey.CreateSubKey(
                           @"Software\Microsoft\Windows\CurrentVersion\Run");
                switch (str)
                {
                    case "1": key.SetValue("FendaTec2ShutDown", appPath); break;
                    case "0": key.SetValue("FendaTec2ShutDown", ""); break;
                }
                key.Close();
                userKey.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetAutoLaunch err", ex);
            }
        }
        /// <summary>
        /// Returns an empty string when RegHelper throws, so an unreadable value looks the same as
        /// no auto-launch entry.
        /// </summary>
        public string GetAutoLaunch()
        {
            string reg = string.Empty;
            try
            {
                reg = RegHelper.GetAutoLaunch();
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetAutoLaunch err", ex);
            }
            return reg;
        }
        /// <summary>
        /// Display errors are logged together with the requested value and are not reported back to
        /// the caller.
        /// </summary>
        private void ShowSecondScreen(string value)
        {
            try
            {
                AppContext.Instance.MainForm.ShowSecondScreen(value);
            }
            catch (Exception ex)
            {
                LogHelper.Error("ShowSecondScreen err value:" + value, ex);
            }

        }
    }
}
