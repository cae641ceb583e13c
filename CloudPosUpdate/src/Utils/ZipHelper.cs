/*
 * Unpacks a downloaded update package only after it passes checks. Decompression first calls
 * ChangeFIPS to write a zero FIPS-policy registry value for the running Windows version. It then
 * compares the file's lowercase hex MD5 from GetMD5HashFromFile with the key held in the shared
 * UpdateInfo singleton. Before extracting anything, it rejects the whole archive if IsInsideFolder
 * finds any entry that would land outside the target folder. Errors are logged rather than thrown,
 * and the package file is deleted whether or not extraction succeeds.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Ionic.Zip;
using log4net;
using System.Linq;
using Microsoft.Win32;
using CloudPosUpdate.Models;

namespace CloudPosUpdate.Utils
{
    class ZipHelper
    {
        /// <summary>
        /// 日志工具
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="strZipPath"></param>
        /// <param name="strUnZipPath"></param>
        /// <param name="overWrite"></param>
        /// <returns></returns>
        public static bool Decompression(String strZipPath, String strUnZipPath, Boolean overWrite)
        {
            // Stays false unless every check passes and all entries extract; any exception leaves
            // it false.
            bool extracted = false;
            try
            {
                if (ChangeFIPS())
                {
                    // The comparison is case-sensitive and the computed hash is lowercase hex, so
                    // the key must be lowercase to match.
                    if (GetMD5HashFromFile(strZipPath).Equals(UpdateInfo.Instance.updateInfo.key))
                    {
                        //解压之前需要赋值初始化，否者windowsPos 报错
                        ReadOptions readOptions = new ReadOptions();
                        // Entry names are decoded with the system's default code page.
                        readOptions.Encoding = Encoding.Default;
                        using (ZipFile zip = ZipFile.Read(strZipPath, readOptions))
                        {
                            // With no target folder, the package extracts beside itself into a
                            // folder named after it without the extension, so pkg.zip extracts
                            // into a folder pkg.
                            if (string.IsNullOrEmpty(strUnZipPath))
                            {
                                strUnZipPath = Path.ChangeExtension(strZipPath, null);
                            }
                            // All entries are checked before any is extracted, so one bad name
                            // means nothing is written. The IOException is caught below and the
                            // method returns false.
                            foreach (ZipEntry entry in zip)
                            {
                                if (!IsInsideFolder(strUnZipPath, entry.FileName))
                                {
                                    throw new IOException("Zip entry outside target folder: " + entry.FileName);
                                }
                            }
                            // Entries are extracted one at a time, so an exception partway leaves
                            // earlier files on disk and returns false.
                            foreach (ZipEntry eFile in zip)
                            {
                                if (string.IsNullOrEmpty(strUnZipPath))
                                {
                                    strUnZipPath = Path.ChangeExtension(strZipPath, null);
                                }
                                // overWrite chooses whether existing files are replaced silently
                                // or left as they are.
                                if (overWrite)
                                {
                                    eFile.Extract(strUnZipPath, ExtractExistingFileAction.OverwriteSilently);
                                }
                                else
                                {
                                    eFile.Extract(strUnZipPath, ExtractExistingFileAction.DoNotOverwrite);
                                }
                            }
                        }
                        extracted = true;
                    }
                    else
                    {
                        extracted = false;
                    }
                }
                else
                {
                    extracted = false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Decompression", ex);
            }
            //解压完成后删除压缩包
            File.Delete(strZipPath);
            return extracted;
        }

        /// <summary>
        /// 判断压缩包条目解压后是否位于目标目录内
        /// </summary>
        /// <param name="baseFolder"></param>
        /// <param name="entryName"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            // Both paths are made absolute so that ".." segments in an entry name are resolved
            // before comparing.
            string basePath = Path.GetFullPath(baseFolder);
            // The trailing separator stops a sibling folder such as "up2" from passing as inside
            // "up".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // Path.Combine returns the entry name alone when it is rooted, so an absolute entry
            // name passes only if it points inside the base.
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // The test ignores case, as Windows paths do.
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取文件的MD5码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                //打开文件
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // With a FIPS policy enforced, the .NET Framework refuses to create this MD5
                    // provider, and Decompression runs ChangeFIPS before reaching this point.
                    MD5 md5 = new MD5CryptoServiceProvider();

                    byte[] retVal = md5.ComputeHash(file);

                    StringBuilder sb = new StringBuilder();

                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // "x2" writes each of the 16 bytes as two lowercase hex digits, giving a
                        // 32-character string.
                        sb.Append(retVal[i].ToString("x2"));
                    }

                    return sb.ToString();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing or locked file, is logged and returns an empty
                // string instead of throwing.
                logger.Error("GetMD5HashFromFile err", e);
                return "";
            }
        }



        /// <summary>
        /// 更改FIPS配置
        /// </summary>
        /// <returns></returns>
        public static bool ChangeFIPS()
        {
            // Windows XP keeps the policy as a value named fipsalgorithmpolicy on the Lsa key.
            // Later versions use a value named Enabled on the FipsAlgorithmPolicy subkey.
            string oldFIPSStr = "SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy";
            string xpFIPSStr = "SYSTEM\\CurrentControlSet\\Control\\Lsa";
            bool fipsDisabled = false;
            //Window版本
            Version version = System.Environment.OSVersion.Version;
            // Builds Major.Minor, so only 5.1 takes the XP branch; every other version takes the
            // second branch.
            string windowsVersion = version.Major.ToString() + "." + version.Minor.ToString();
            //区分 Windows xp 和win7，win10
            if ("5.1".Equals(windowsVersion))
            {
                // Opening HKLM keys for writing needs administrator rights. A denied open throws,
                // is logged, and returns false, which stops Decompression before the MD5 check.
                try
                {
                    RegistryKey hkml = Registry.LocalMachine;
                    RegistryKey nxpFipsKey = hkml.OpenSubKey(xpFIPSStr, true);
                    if (null != nxpFipsKey)
                    {
                        RegistryKey nxpKey = hkml.OpenSubKey(xpFIPSStr, true).OpenSubKey("fipsalgorithmpolicy");
                        if (null != nxpKey)
                        {
                            // A nonzero value is overwritten with 0 as a DWORD, and a value
                            // already 0 is left alone.
                            if (!"0".Equals(nxpFipsKey.GetValue("fipsalgorithmpolicy").ToString()))
                            {
                                nxpFipsKey.SetValue("fipsalgorithmpolicy", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, xpFIPSStr, "fipsalgorithmpolicy", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, xpFIPSStr, "fipsalgorithmpolicy", 0);
                    }
                    hkml.Close();
                    fipsDisabled = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS err", ex);
                    fipsDisabled = false;
                }

            }
            else
            {
                try
                {
                    RegistryKey hkml = Registry.LocalMachine;
                    // Same steps as the XP branch, applied to the Enabled value of the
                    // FipsAlgorithmPolicy key.
                    RegistryKey oldKey = hkml.OpenSubKey(oldFIPSStr, true);
                    if (null != oldKey)
                    {
                        RegistryKey fipsKey = hkml.OpenSubKey(oldFIPSStr, true).OpenSubKey("Enabled");
                        if (null != fipsKey)
                        {
                            if (!"0".Equals(oldKey.GetValue("Enabled").ToString()))
                            {
                                oldKey.SetValue("Enabled", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, oldFIPSStr, "Enabled", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, oldFIPSStr, "Enabled", 0);
                    }
                    hkml.Close();
                    fipsDisabled = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS err", ex);
                    fipsDisabled = false;
                }
            }

            // True only when the registry steps finished without an exception; the value is not
            // read back.
            return fipsDisabled;

        }

        /// <summary>
        /// 设置注册表
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns> </returns>
        public static void SetRegistryData(RegistryKey root, string subkey, string name, int value)
        {
            // CreateSubKey opens the key writable, creating it first if it is absent, and the
            // value is stored as a DWORD.
            RegistryKey linceKey = root.CreateSubKey(subkey);
            linceKey.SetValue(name, value, RegistryValueKind.DWord);
        }

    }
}
