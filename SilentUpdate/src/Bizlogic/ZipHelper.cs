/*
 * Verifies and unpacks an update package. Decompression first calls ChangeFIPS to set the Windows
 * FIPS algorithm policy value to 0. It then compares the package's MD5 from GetMD5HashFromFile
 * with the key in UpdateInfo, and only on a match extracts every entry with the Ionic.Zip library.
 * The package file is deleted at the end of every Decompression call, whatever the outcome.
 * ChangeFIPS picks the registry location by OS version, and SetRegistryData creates the key when
 * needed and writes a DWORD.
 */
using log4net;
using Microsoft.Win32;
using SilentUpdate.Models;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 压缩解压缩
    /// </summary>
    class ZipHelper
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 解压文件夹
        /// </summary>
        /// <param name="strZipPath">需要解压的文件完整地址</param>
        /// <param name="strUnZipPath">解压后的位置，未传递则在压缩包同目录位置创建</param>
        /// <param name="overWrite">是否覆盖</param>
        public static Boolean Decompression(String strZipPath , String strUnZipPath , Boolean overWrite)
        {
            // Stays false unless the policy change, the hash match and the extraction all finish;
            // any exception is caught below and leaves it false.
            Boolean decompression = false;
            /////解压前需验证文件hash///////////
            try
            {
                logger.Info("开始对比MD5");
                // The policy is set before hashing so the MD5 provider used by GetMD5HashFromFile
                // can run. If the registry step fails, nothing is hashed or extracted.
                if(ChangeFIPS()){
                    // The hash is lower-case hex and Equals is case-sensitive, so the key only
                    // matches in lower case.
                    if (GetMD5HashFromFile(strZipPath).Equals(UpdateInfo.Instance.updateInfo.key))
                    {
                        logger.Info("MD5相同，继续解压");
                        //还原编码设置
                        Ionic.Zip.ReadOptions readOptions = new Ionic.Zip.ReadOptions();
                        // Entry names are decoded with the system default code page instead of the
                        // library's default encoding.
                        readOptions.Encoding = Encoding.Default;
                        using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(strZipPath, readOptions))
                        {
                            foreach (Ionic.Zip.ZipEntry theEntry in zip)
                            {
                                if (String.IsNullOrEmpty(strUnZipPath))
                                {
                                    // With no target given, extracts into a folder named by the
                                    // text before the first dot of the path, e.g.
                                    // C:\App\temp\p1.zip gives C:\App\temp\p1.
                                    strUnZipPath = strZipPath.Split('.').First();
                                }
                                // overWrite decides whether existing files are replaced silently
                                // or left in place.
                                if (overWrite)
                                {
                                    theEntry.Extract(strUnZipPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                                }
                                else
                                {
                                    theEntry.Extract(strUnZipPath, Ionic.Zip.ExtractExistingFileAction.DoNotOverwrite);
                                }
                            }
                        }
                        // Set only after the using block has closed the archive, so an extraction
                        // error keeps the result false.
                        decompression = true;
                    }
                    else{
                        logger.Info("MD5不同");
                        decompression = false;
                    }
                }else{
                    logger.Info("ChangeFIPS false");
                    decompression = false;
                }
                
            }
            catch(Exception e)
            {
                logger.Error("解压异常",e);
            }
            // Runs after success, mismatch and caught errors alike, so a rejected package is not
            // kept. An exception from the delete itself goes to the caller.
            File.Delete(strZipPath);
            return decompression;
        }

        /// <summary>
        /// 为文件创建一个MD5
        /// </summary>
        /// <param name="fileName">参数为文件的地址</param>
        /// <returns>返回32位的MD5值</returns>
        public static String GetMD5HashFromFile(String fileName)
        {
            try
            {
                // FileMode.Open throws if the file is missing; the catch logs it and returns an
                // empty string.
                using (FileStream file = new System.IO.FileStream(fileName, FileMode.Open))
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] retVal = md5.ComputeHash(file);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // Each byte becomes two lower-case hex digits, so the 16-byte MD5 gives 32
                        // characters, e.g. byte 0x0A becomes 0a.
                        sb.Append(retVal[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetMD5HashFromFile() fail,error:" + ex);
                return "";
            }
        }

        /// <summary>
        /// 修改注册表
        /// </summary>
        public static Boolean ChangeFIPS(){
            // On other versions the code uses the Enabled value under FipsAlgorithmPolicy; on 5.1
            // it uses the fipsalgorithmpolicy value directly under Lsa.
            String ChangeFIPSPath = @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy";
            String ChangeFIPSPathXp = @"SYSTEM\CurrentControlSet\Control\Lsa";
            Boolean success = false;
            //XP系统需要修改
            logger.Info("获取注册表");
            Version systemVersion = Environment.OSVersion.Version;
            String osType = systemVersion.Major + "." + systemVersion.Minor;
            if("5.1".Equals(osType)){
                try{
                    RegistryKey root = Registry.LocalMachine;
                    //获取子键，true为可写
                    RegistryKey subKey = root.OpenSubKey(ChangeFIPSPathXp, true);
                    if(subKey != null){
                        // A subkey of that name is probed; only if it exists is the same-named
                        // value read and compared with 0, otherwise SetRegistryData writes 0.
                        RegistryKey regKey = root.OpenSubKey(ChangeFIPSPathXp, true).OpenSubKey("fipsalgorithmpolicy");
                        
                        if(regKey != null){
                            // GetValue returns null when the value is absent, so ToString throws
                            // here and the catch returns false.
                            if( "0".Equals(subKey.GetValue("fipsalgorithmpolicy").ToString())){
                                logger.Info("值为0");
                            }else{
                                logger.Info("值不为0，修改注册表");
                                // The string "0" is stored as a DWORD; the registry API converts
                                // it to the number 0.
                                subKey.SetValue("fipsalgorithmpolicy","0",RegistryValueKind.DWord);
                            }
                        } else {
                            SetRegistryData(Registry.LocalMachine,  ChangeFIPSPathXp, "fipsalgorithmpolicy",0);
                        }
                    }else{
                        SetRegistryData(Registry.LocalMachine,ChangeFIPSPathXp,"fipsalgorithmpolicy",0);
                    }
                    // Success is reported both when the value was already 0 and when it was
                    // rewritten.
                    root.Close();
                    success = true;
                }catch(Exception e){
                    logger.Error("ChangeFIPS " + e);
                    success = false;
                }
            }else{
                try{
                    RegistryKey root = Registry.LocalMachine;
                    //获取子键，true为可写
                    RegistryKey subKey = root.OpenSubKey(ChangeFIPSPath, true);
                    if (subKey != null)
                    {
                        // Same probe-then-write order as the 5.1 branch, with Enabled as both the
                        // subkey name and the value name.
                        RegistryKey regKey = root.OpenSubKey(ChangeFIPSPath, true).OpenSubKey("Enabled");
                        if (regKey != null)
                        {
                            if ("0".Equals(subKey.GetValue("Enabled").ToString()))
                            {
                                logger.Info("值为0");
                            }
                            else
                            {
                                logger.Info("值不为0，修改注册表");
                                subKey.SetValue("Enabled", "0", RegistryValueKind.DWord);
                            }
                        }
                        else
                        {
                            SetRegistryData(Registry.LocalMachine, ChangeFIPSPath, "Enabled", 0);
                        }
                    }
                    else
                    {
                        SetRegistryData(Registry.LocalMachine, ChangeFIPSPath, "Enabled", 0);
                    }
                    root.Close();
                    success = true;
                }catch(Exception e){
                    logger.Error("ChangeFIPS " + e);
                    success = false;
                }
            }
            
            return success;
        }

        public static void SetRegistryData(RegistryKey root,String subkey,String name,int value)
        {
            // CreateSubKey opens the key if it exists or creates it, writable either way. Without
            // write rights it throws, and the callers' catch turns that into false.
            RegistryKey regKey = root.CreateSubKey(subkey);
            regKey.SetValue(name, value, RegistryValueKind.DWord);
        }
    }
}
