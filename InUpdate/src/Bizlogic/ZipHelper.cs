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
        public static bool Decompression(string strZipPath, string strUnZipPath, bool overWrite)
        {
            bool flag = false;
            try
            {
                logger.Info("开始对比MD5");
                if (ChangeFIPS())
                {
                    if (ZipHelper.GetMD5HashFromFile(strZipPath).Equals(InUpdate.Models.UpdateInfo.Instance.updateInfo.key))
                    {
                        logger.Info("MD5相同，继续解压");
                        ReadOptions options = new ReadOptions();
                        options.Encoding = Encoding.Default;
                        using (ZipFile file = ZipFile.Read(strZipPath, options))
                        {
                            foreach (ZipEntry entry in file)
                            {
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
                        flag = true;
                    }
                    else
                    {
                        logger.Info("MD5不同");
                        flag = false;
                    }
                    
                }
                else {
                    logger.Info("ChangeFIPS false");
                    flag = false;
                    
                }
               
            }
            catch (Exception exception)
            {
                logger.Error("解压异常", exception);
            }
            File.Delete(strZipPath);
            return flag;
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                MD5 md = new MD5CryptoServiceProvider();
                byte[] buffer = md.ComputeHash(stream);
                stream.Close();
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < buffer.Length; i++)
                {
                    builder.Append(buffer[i].ToString("x2"));
                }
                return builder.ToString();
            }
            catch (Exception exception)
            {
                logger.Error("GetMD5HashFromFile() fail,error:" + exception);
                return "";
            }
        }

        public static bool ChangeFIPS()
        {
            string subkey = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            string str2 = @"SYSTEM\CurrentControlSet\Control\Lsa";
            bool flag = false;
            logger.Info("获取注册表");
            Version version = Environment.OSVersion.Version;
            string str3 = version.Major + "." + version.Minor;
            if ("5.1".Equals(str3))
            {
                try
                {
                    RegistryKey localMachine = Registry.LocalMachine;
                    RegistryKey key3 = localMachine.OpenSubKey(str2, true);
                    if (key3 != null)
                    {
                        RegistryKey key4 = localMachine.OpenSubKey(str2, true).OpenSubKey("fipsalgorithmpolicy");
                        if (key4 != null)
                        {
                            if ("0".Equals(key3.GetValue("fipsalgorithmpolicy").ToString()))
                            {
                                logger.Info("值为0");
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                key3.SetValue("fipsalgorithmpolicy", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, str2, "fipsalgorithmpolicy", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, str2, "fipsalgorithmpolicy", 0);
                    }
                    localMachine.Close();
                    flag = true;
                }
                catch (Exception exception)
                {
                    logger.Error("ChangeFIPS " + exception);
                    flag = false;
                }
            }
            else
            {
                try
                {
                    RegistryKey key5 = Registry.LocalMachine;
                    RegistryKey key6 = key5.OpenSubKey(subkey, true);
                    if (key6 != null)
                    {
                        RegistryKey key7 = key5.OpenSubKey(subkey, true).OpenSubKey("Enabled");
                        if (key7 != null)
                        {
                            if ("0".Equals(key6.GetValue("Enabled").ToString()))
                            {
                                logger.Info("值为0");
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                key6.SetValue("Enabled", "0", RegistryValueKind.DWord);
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
                    key5.Close();
                    flag = true;
                }
                catch (Exception exception2)
                {
                    logger.Error("ChangeFIPS " + exception2);
                    flag = false;
                }
            }
            return flag;
        }
        
        public static void SetRegistryData(RegistryKey root, string subkey, string name, int value)
        {
            RegistryKey key = root.CreateSubKey(subkey);
            key.SetValue(name, value, RegistryValueKind.DWord);
        }
    }
}
