using System;
using System.Reflection;
using log4net;
using Microsoft.Win32;

namespace RalviLin.Bizlogic
{
    /// <summary>
    /// 注册表:设备唯一码(HKCU\Software\PELDEREN Key2)、安装目录(HKCU\Software\PELDEREN\CloudPos InstallDir)、FIPS策略
    /// </summary>
    class RegHelper
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string REGFIPS = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
        public const string INSTDIR = @"Software\PELDEREN\CloudPos";
        public const string REGSOFTK2 = @"Software\PELDEREN";
        public const string KEY2 = @"Key2";
        public const string InstallDir = @"InstallDir";

        /// <summary>
        /// 设备唯一码,没有时返回空字符串
        /// </summary>
        public static string GetKey2()
        {
            return GetRegistryData(REGSOFTK2, KEY2);
        }

        /// <summary>
        /// 安装目录,没有时返回空字符串
        /// </summary>
        public static string GetInstallDir()
        {
            return GetRegistryData(INSTDIR, InstallDir);
        }

        /// <summary>
        /// 关闭FIPS算法策略(更新程序校验MD5前),成功返回true
        /// </summary>
        public static bool ChangeFIPS()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REGFIPS))
                {
                    if (!"0".Equals(key.GetValue("Enabled")?.ToString()))
                    {
                        key.SetValue("Enabled", 0, RegistryValueKind.DWord);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("ChangeFIPS " + ex);
                return false;
            }
        }

        private static string GetRegistryData(string subkey, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subkey))
            {
                return key?.GetValue(name)?.ToString() ?? "";
            }
        }
    }
}
