/*
 * Verifies and unpacks a downloaded update archive. Decompression first calls ChangeFIPS to set
 * the Windows FIPS algorithm policy registry value to 0. It then compares the archive's MD5 from
 * GetMD5HashFromFile with the expected key held by UpdateInfo, and extracts the entries with
 * DotNetZip only when they match. SetRegistryData is the writer ChangeFIPS falls back to when the
 * policy key or value is absent. The archive file is deleted once the attempt ends, whether
 * extraction succeeded, the hash differed or an exception was caught.
 */
using Ionic.Zip;
using log4net;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace InUpdate.Bizlogic
{
    class ZipHelper
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returns true only when the FIPS change succeeded, the hash matched and every entry was
        /// extracted without an exception. overWrite chooses between silently replacing existing
        /// files and leaving them in place.
        /// </summary>
        public static bool Decompression(string strZipPath, string strUnZipPath, bool overWrite)
        {
            bool extracted = false;
            try
            {
                logger.Info("开始对比MD5");
                // The policy is relaxed before hashing because .NET Framework's
                // MD5CryptoServiceProvider throws while FIPS mode is on. If the registry change
                // fails, nothing is hashed or extracted.
                if (ChangeFIPS())
                {
                    // This is a case-sensitive string comparison against lowercase hex, so the
                    // expected key must be written as 32 lowercase hex digits to match.
                    if (ZipHelper.GetMD5HashFromFile(strZipPath).Equals(InUpdate.Models.UpdateInfo.Instance.updateInfo.key))
                    {
                        logger.Info("MD5相同，继续解压");
                        ReadOptions options = new ReadOptions();
                        // Entry names are decoded with the system's default code page rather than
                        // UTF-8.
                        options.Encoding = Encoding.Default;
                        using (ZipFile file = ZipFile.Read(strZipPath, options))
                        {
                            foreach (ZipEntry entry in file)
                            {
                                // An empty target falls back to the archive path without its
                                // extension, so C:\tmp\pkg.zip extracts into C:\tmp\pkg. The check
                                // sits inside the loop, but it changes the path only on the first
                                // entry.
                                if (string.IsNullOrEmpty(strUnZipPath))
                                {
                                    strUnZipPath = Path.ChangeExtension(strZipPath, null);
                                }
                                if (overWrite)
                                {
                                    entry.Extract(strUnZipPath, ExtractExistingFileAction.OverwriteSilently);
                                }
                                else
                                {
                                    entry.Extract(strUnZipPath, ExtractExistingFileAction.DoNotOverwrite);
                                }
                            }
                        }
                        extracted = true;
                    }
                    else
                    {
                        logger.Info("MD5不同");
                        extracted = false;
                    }
                    
                }
                else {
                    logger.Info("ChangeFIPS false");
                    extracted = false;
                    
                }
               
            }
            catch (Exception exception)
            {
                // Any exception, including one partway through extraction, leaves extracted false.
                // Entries already written stay on disk.
                logger.Error("解压异常", exception);
            }
            // Deletion runs on success and on failure alike, so a rejected or broken archive must
            // be downloaded again.
            File.Delete(strZipPath);
            return extracted;
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the file be hashed while another handle still has it
                // open for writing.
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                MD5 md = new MD5CryptoServiceProvider();
                byte[] buffer = md.ComputeHash(stream);
                stream.Close();
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < buffer.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, for example 0x0A becomes "0a",
                    // so the 16-byte digest yields a 32-character string.
                    builder.Append(buffer[i].ToString("x2"));
                }
                return builder.ToString();
            }
            catch (Exception exception)
            {
                // Errors are logged and an empty string is returned instead of throwing, so the
                // caller sees only a hash mismatch.
                logger.Error("GetMD5HashFromFile() fail,error:" + exception);
                return "";
            }
        }

        /// <summary>
        /// Writes 0 to the FIPS policy value under HKLM, which needs write access to that hive.
        /// Returns true whenever no exception was thrown, whether or not a write was needed.
        /// </summary>
        public static bool ChangeFIPS()
        {
            string subkey = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            string lsaKeyPath = @"SYSTEM\CurrentControlSet\Control\Lsa";
            bool fipsDisabled = false;
            logger.Info("获取注册表");
            Version version = Environment.OSVersion.Version;
            string osVersion = version.Major + "." + version.Minor;
            // On OS version 5.1 the policy is a value named fipsalgorithmpolicy directly on the
            // Lsa key. Other versions use the Enabled value under Lsa\FipsAlgorithmPolicy.
            if ("5.1".Equals(osVersion))
            {
                try
                {
                    RegistryKey localMachine = Registry.LocalMachine;
                    RegistryKey lsaKey = localMachine.OpenSubKey(lsaKeyPath, true);
                    if (lsaKey != null)
                    {
                        // A subkey with this name decides the branch. If it exists, the same-named
                        // value on the Lsa key itself is read and reset to 0 unless it is already
                        // "0". Otherwise SetRegistryData writes the value.
                        RegistryKey fipsSubKey = localMachine.OpenSubKey(lsaKeyPath, true).OpenSubKey("fipsalgorithmpolicy");
                        if (fipsSubKey != null)
                        {
                            if ("0".Equals(lsaKey.GetValue("fipsalgorithmpolicy").ToString()))
                            {
                                logger.Info("值为0");
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                lsaKey.SetValue("fipsalgorithmpolicy", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, lsaKeyPath, "fipsalgorithmpolicy", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, lsaKeyPath, "fipsalgorithmpolicy", 0);
                    }
                    localMachine.Close();
                    fipsDisabled = true;
                }
                catch (Exception exception)
                {
                    logger.Error("ChangeFIPS " + exception);
                    fipsDisabled = false;
                }
            }
            else
            {
                try
                {
                    RegistryKey machineRoot = Registry.LocalMachine;
                    RegistryKey policyKey = machineRoot.OpenSubKey(subkey, true);
                    if (policyKey != null)
                    {
                        // The same pattern applies here: a subkey named Enabled selects reading
                        // and resetting the Enabled value on the policy key; if it is absent,
                        // SetRegistryData creates the key if needed and writes 0.
                        RegistryKey enabledKey = machineRoot.OpenSubKey(subkey, true).OpenSubKey("Enabled");
                        if (enabledKey != null)
                        {
                            if ("0".Equals(policyKey.GetValue("Enabled").ToString()))
                            {
                                logger.Info("值为0");
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                policyKey.SetValue("Enabled", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, subkey, "Enabled", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, subkey, "Enabled", 0);
                    }
                    machineRoot.Close();
                    fipsDisabled = true;
                }
                catch (Exception registryError)
                {
                    logger.Error("ChangeFIPS " + registryError);
                    fipsDisabled = false;
                }
            }
            return fipsDisabled;
        }
        
        /// <summary>
        /// CreateSubKey opens the key if it already exists or creates it, so this works whether or
        /// not the path is present. The value is always stored as a DWORD.
        /// </summary>
        public static void SetRegistryData(RegistryKey root, string subkey, string name, int value)
        {
            RegistryKey key = root.CreateSubKey(subkey);
            key.SetValue(name, value, RegistryValueKind.DWord);
        }
    }
}
