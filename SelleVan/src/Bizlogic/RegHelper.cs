/*
 * Reads and writes Windows registry values used by the update process. Per-user values (a key, a
 * service code and an install directory) are read from Root through GetRegistryData. Each of those
 * getters catches every exception and returns a fallback instead of throwing. ChangeFIPS works on
 * HKEY_LOCAL_MACHINE and forces the FIPS algorithm policy value to 0, picking where that value
 * lives by OS version. It calls SetRegistryData to create the key when it is missing.
 */
using Microsoft.Win32;

using System;
using log4net;
using System.Reflection;
namespace SelleVan.Bizlogic
{
    class RegHelper
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Root for all per-user lookups; it is a public static field, so assigning another key
        /// redirects every getter below.
        /// </summary>
        public static RegistryKey Root = Registry.CurrentUser;
        public const string REGSOFTKEYNAME = @"SOFTWARE\FendaTec\Keys";
        public const string REGSOFTTIME = @"SOFTWARE\FendaTec\Times";
        public const string TIMEKEY = "CHECKTIMES";
        public const string REGFIPS = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
        public const string IERUNLEAVE = @"FendaTec\Shell\open\command";     //子级目录
        public const string IERUNROOT = @"FendaTec";  //根目录
        public const string FIPSKEY = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
        public const string INSTDIR = @"Software\PELDEREN\CloudPos";
        public const string REGSOFTK2 = @"Software\PELDEREN";
        public const string KEY2 = @"Key2";
        public const string SERVICECODE = @"Servicecode";
        public const string InstallDir = @"InstallDir";
        /// <summary>
        /// 传入
        /// </summary>
        /// <param name="root">注册表根目录，加载语境/用户语境</param>
        /// <param name="subkey">注册表子目录，如SOFTWARE\\FendaTec\\Keys</param>
        /// <param name="name">值键名</param>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            // An empty string comes back only when the subkey is absent, so callers treat "" as
            // not found.
            string registData = "";
            // The key is opened writable. If the named value is absent, GetValue returns null and
            // ToString throws, so this method throws rather than returning "" in that case; the
            // getters below catch it.
            RegistryKey openedKey = root.OpenSubKey(subkey, true);
            if (openedKey != null)
            {
                registData = openedKey.GetValue(name).ToString();
            }
            return registData;
        }
        public static string GetKey2()
        {
            // A missing subkey, a missing or empty value and any access error all give the empty
            // string.
            try
            {
                string Key2 = RegHelper.GetRegistryData(Root, REGSOFTK2, KEY2);
                if (Key2 != "")
                {
                    return Key2;
                }
                return "";
            }
            catch (Exception)
            {

                return "";
            }
        }
        public static string GetServicecode()
        {
            // Falls back to "000000" when the value is empty, missing or unreadable, so callers
            // always get a non-empty code.
            try
            {
                string Servicecode = RegHelper.GetRegistryData(Root, REGSOFTK2, SERVICECODE);
                if (Servicecode != "")
                {
                    return Servicecode;
                }
                return "000000";
            }
            catch (Exception)
            {

                return "000000";
            }
        }
        public static string GetInstallDir()
        {
            try
            {
                // Gives "" both when the install subkey is absent and, through the catch, when the
                // value is missing or unreadable.
                return RegHelper.GetRegistryData(Root, INSTDIR, InstallDir);
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns true when every step below finishes without an exception, meaning the policy
        /// value was already 0 or has been written as 0. It returns false after logging an
        /// exception.
        /// </summary>
        public static bool ChangeFIPS()
        {
            string key = REGFIPS;
            string reg = @"SYSTEM\CurrentControlSet\Control\Lsa";
            bool fipsDisabled = false;
            logger.Info("获取注册表");


            Version versionobj = Environment.OSVersion.Version;

            //判断操作系统是否是XP
            string versionstr = versionobj.Major.ToString() + "." + versionobj.Minor.ToString();
            // Only Major.Minor is compared. The 5.1 branch keeps the setting as a value named
            // fipsalgorithmpolicy directly on the Lsa key. Every other version writes a value
            // named Enabled under the FipsAlgorithmPolicy key.
            if ("5.1".Equals(versionstr))
            {
                try
                {
                    RegistryKey machineRoot = Registry.LocalMachine;
                    RegistryKey lsaKey = machineRoot.OpenSubKey(reg, true);
                    if (lsaKey != null)
                    {
                        // Existence is tested as a subkey of that name, while the inner branch
                        // reads and rewrites a value of the same name on lsaKey.
                        if (machineRoot.OpenSubKey(reg, true).OpenSubKey("fipsalgorithmpolicy") != null)
                        {
                            if ("0".Equals(lsaKey.GetValue("fipsalgorithmpolicy").ToString()))
                            {
                                logger.Info("值为0" );
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                lsaKey.SetValue("fipsalgorithmpolicy", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            // SetRegistryData creates any missing part of the key path, so this
                            // call also covers the case where lsaKey itself could not be opened.
                            SetRegistryData(Registry.LocalMachine, reg, "fipsalgorithmpolicy", 0);    //0default算法可用，1fips算法可用

                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, reg, "fipsalgorithmpolicy", 0);    //0default算法可用，1fips算法可用
                    }
                    machineRoot.Close();
                    // Reached only when no earlier step threw.
                    fipsDisabled = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS " +  ex);
                    fipsDisabled = false;
                }

            }
            else
            {
                try
                {
                    RegistryKey machineRoot = Registry.LocalMachine;
                    RegistryKey policyKey = machineRoot.OpenSubKey(key, true);
                    if (policyKey != null)
                    {
                        
                        // Same pattern as the 5.1 branch: a subkey named Enabled is tested, then a
                        // value named Enabled is read and rewritten on policyKey.
                        if (machineRoot.OpenSubKey(key, true).OpenSubKey("Enabled") != null)
                        {
                            if ("0".Equals(policyKey.GetValue("Enabled").ToString()))
                            {
                                logger.Info( "值为0");
                            }
                            else
                            {
                                logger.Info( "值不为0，修改注册表");
                                policyKey.SetValue("Enabled", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, key, "Enabled", 0);

                        }
                    }
                    else
                    {
                        // Covers the case where the FipsAlgorithmPolicy key does not exist yet;
                        // SetRegistryData creates it before writing Enabled.
                        SetRegistryData(Registry.LocalMachine, key, "Enabled", 0);
                    }
                    machineRoot.Close();
                    fipsDisabled = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS " + ex);
                    fipsDisabled = false;
                }

            }
            return fipsDisabled;
        }
        /// <summary>
        /// 向注册表中写入数据
        /// </summary>
        public static void SetRegistryData(RegistryKey root, string subkey, string name, int value)
        {
            // CreateSubKey opens the key if it exists or creates it otherwise, and returns it
            // writable, so callers need no prior existence check.
            RegistryKey key = root.CreateSubKey(subkey);
            key.SetValue(name, value, RegistryValueKind.DWord);
        }

    }
}
