using Microsoft.Win32;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 注册表:安装目录(HKCU\Software\PELDEREN\CloudPos InstallDir)
    /// </summary>
    class RegHelper
    {
        public const string INSTDIR = @"Software\PELDEREN\CloudPos";
        public const string InstallDir = @"InstallDir";

        /// <summary>
        /// 安装目录,没有时返回空字符串
        /// </summary>
        public static string GetInstallDir()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(INSTDIR))
            {
                return key?.GetValue(InstallDir)?.ToString() ?? "";
            }
        }
    }
}
