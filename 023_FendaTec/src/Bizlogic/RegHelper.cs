using System;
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
    }
}
