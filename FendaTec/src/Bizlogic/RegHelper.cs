using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.Win32;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 注册表:设备唯一码(HKCU\Software\PELDEREN Key2)
    /// </summary>
    public static class RegHelper
    {
        public const string REGSOFTK2 = @"Software\PELDEREN";
        public const string KEY2 = @"Key2";
        public const string REGFIPS = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
        public const string REGRUN = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string AUTOLAUNCH = "FendaTec2ShutDown";
        public const string REGLPT = @"HARDWARE\DEVICEMAP\PARALLEL PORTS";

        private static readonly ILog logger = LogManager.GetLogger(typeof(RegHelper));

        /// <summary>
        /// 读取设备唯一码,没有时返回空字符串;create为true时没有则新建
        /// </summary>
        public static string GetKey2(bool create = false)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(REGSOFTK2))
            {
                var value = key?.GetValue(KEY2)?.ToString() ?? "";
                if (value == "" && create)
                    return CreateAndSaveNewKey2();
                return value;
            }
        }

        /// <summary>
        /// 新建并保存设备唯一码
        /// </summary>
        public static string CreateAndSaveNewKey2()
        {
            var value = Guid.NewGuid().ToString("N").ToUpper();
            using (var key = Registry.CurrentUser.CreateSubKey(REGSOFTK2))
                key.SetValue(KEY2, value);
            return value;
        }

        /// <summary>
        /// 关闭FIPS算法策略(MD5校验前),成功返回true
        /// </summary>
        public static bool ChangeFIPS()
        {
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(REGFIPS))
                {
                    if (!"0".Equals(key.GetValue("Enabled")?.ToString()))
                        key.SetValue("Enabled", 0, RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("ChangeFIPS", ex);
                return false;
            }
        }

        /// <summary>
        /// 开机启动的程序路径,未设置时为空
        /// </summary>
        public static string GetAutoLaunch()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(REGRUN))
                return key?.GetValue(AUTOLAUNCH)?.ToString() ?? "";
        }

        /// <summary>
        /// 本机的并口(LPT1…)
        /// </summary>
        public static IEnumerable<string> GetAllLPT()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(REGLPT))
                return (key?.GetValueNames() ?? new string[0]).Select(n => key.GetValue(n).ToString().Replace(@"\DosDevices\", "")).ToList();
        }
    }
}
