/*
 * Runs the startup splash sequence and holds the helpers it relies on: downloading an XML config,
 * turning it into JSON and deciding whether to call the updater for the H5 package, plus file
 * download, MD5 hashing, zip extraction and a FIPS registry switch. InitLoading is the entry
 * point: it shows status text, checks connectivity, reads the remote config through ResolveJson
 * and hands the md5 and download URL to Updater.UpdateH5. The other public helpers share no state
 * beyond the static logger.
 */
using ICSharpCode.SharpZipLib.Zip;
using InUpdate;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using FendaTec.Bizlogic;

namespace FendaTec.SplashScreen
{
    class SplasherHelper
    {

        /// <summary>
        /// Logger named after the declaring type of this static initializer, which is
        /// SplasherHelper.
        /// </summary>
        static log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// When isshowform is false no splash form is shown here, but the status updates, sleeps
        /// and final Close still run.
        /// </summary>
        internal static void InitLoading(bool isshowform)
        {
            logger.Info("开始比较线上线下h5压缩包");

            if (isshowform)
            {
                Splasher.Show(typeof(InFrm));
            }
            Splasher.Status = "正在初始化......";
            System.Threading.Thread.Sleep(800);
            Splasher.Status = "正在解压......";
         

            // Any failure while fetching or reading the config, including a missing field or an
            // unparsable version, is logged and the splash still closes normally afterwards.
            try
            {
                if (InternetHelper.IsConnectInternet())
                {
                    // The config address ends with the lowercased environment name followed by
                    // "config.xml", so each environment reads its own file; the XML root element
                    // becomes the Config property of the resulting JSON object.
                    dynamic obj = JsonConvert.DeserializeObject(ResolveJson("http://updates.example/windows/DynamicLoading/" + AppContext.Instance.Environment.ToLower() + "config.xml"));
                    string md5 = obj.Config.md5;
                    string url = obj.Config.downloadurl;
                    string isdynamicloading = obj.Config.truncheck;
                    string environment = obj.Config.environment;
                    // A missing verison element falls back to "1.0", so such a config only
                    // triggers an update when the local H5Version is below 1.0.
                    Version versionconfig = Version.Parse((string)(obj.Config.verison ?? "1.0"));

                    // All three checks must pass: truncheck is exactly "true", the config's
                    // environment matches the local one ignoring case, and the config version is
                    // strictly newer. For example, config 2.4 against local 2.3 updates, while 2.3
                    // against 2.3 does not.
                    if (isdynamicloading.Equals("true") && AppContext.Instance.Environment.ToLower().Equals(environment.ToLower()) && versionconfig > Version.Parse(AppContext.Instance.H5Version))
                    {
                        new Updater().UpdateH5(md5, url);
                    }
                    else
                    {
                        logger.Info("不启用无感知功能");
                    }
                }
                else
                {
                    logger.Info("网络异常!");
                }
            }
            catch (Exception ex)
            {
                logger.Error("InitLoading err", ex);
            }

            // These sleeps run whether or not an update happened, keeping the final status visible
            // for about 2.6 seconds before the form closes.
            System.Threading.Thread.Sleep(800);
            Splasher.Status = "初始化完毕............";
            System.Threading.Thread.Sleep(1800);
            Splasher.Close();

        }

        /// <summary>
        /// 获取文件的MD5码
        /// </summary>
        /// <param name="fileName">传入的文件名含路径</param>
        /// <returns>MD5码</returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the hash be taken even while another process has the
                // file open for writing.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, giving a 32-character
                // string.
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // The rethrown exception carries only the original message text, not the inner
                // exception.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }


        /// <summary>
        /// Fetches the response as text, parses it as XML and returns its JSON form; a body that is
        /// not well-formed XML makes LoadXml throw to the caller.
        /// </summary>
        public static string ResolveJson(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "GET";
            request.ContentType = "application/json;characterSet:UTF-8";

            using (var reponse = request.GetResponse().GetResponseStream())
            {
                using (var reader = new StreamReader(reponse, Encoding.UTF8))
                {
                    var result = reader.ReadToEnd();
                    XmlDocument xmlDocument = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by the document are
                    // not fetched while parsing.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.LoadXml(result);
                    return JsonConvert.SerializeXmlNode(xmlDocument);
                }
            }
        }
        /// <summary>
        /// Http方法下载
        /// </summary>
        /// <param name="url">url链接</param>
        /// <param name="path">本地路径</param>
        /// <returns></returns>
        public static bool HttpDownload(string url, string path)
        {

            //安装路径
            string tempPath = Path.GetDirectoryName(path);
            // The target directory is created first so the FileStream below can open a file in it.
            Directory.CreateDirectory(tempPath);
            string realfile = tempPath + @"\" + Path.GetFileName(path);
            //删除已经存在的文件
            if (File.Exists(realfile))
            {
                // Any earlier copy is removed, so the Append mode below effectively writes into a
                // new, empty file.
                File.Delete(realfile);
            }
            try
            {
                using (FileStream fs = new FileStream(realfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (Stream ns = (WebRequest.Create(url) as HttpWebRequest).GetResponse().GetResponseStream())
                    {
                        byte[] bufferbyte = new byte[1024];
                        int n = ns.Read(bufferbyte, 0, bufferbyte.Length);
                        // Copies in 1024-byte chunks until Read returns 0 at the end of the
                        // response stream.
                        while (n > 0)
                        {
                            fs.Write(bufferbyte, 0, n);
                            n = ns.Read(bufferbyte, 0, bufferbyte.Length);
                        }
                        return true;
                    }
                }


            }
            catch (Exception ex)
            {
                logger.Error("HttpDownload err", ex);
                // Network, HTTP-status or file errors are logged and reported as false rather than
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// 解压函数
        /// </summary>
        /// <param name="ZipFile">需要解压的源文件</param> 
        /// <param name="TargetDirectory">解压后存储目录</param>
        /// <param name="OverWrite">解压是否覆盖重名文件</param>
        public static void UnZip(string ZipFile, string TargetDirectory, bool OverWrite = true)
        {
            // Unlike HttpDownload, this does not create the target directory; the caller must do
            // so.
            if (!Directory.Exists(TargetDirectory))     //如果文件目录不存在
                throw new FileNotFoundException("指定的目录: " + TargetDirectory + " 不存在!");

            if (!TargetDirectory.EndsWith("\\"))     //目录尾部没有包含\，则给他添加\
                TargetDirectory += "\\";

            // Normalized root used below to reject entries whose resolved path falls outside the
            // target directory.
            string TargetRoot = Path.GetFullPath(TargetDirectory);

            using (ZipInputStream ZipStream = new ZipInputStream(File.OpenRead(ZipFile)))
            {
                ZipEntry ZipEntry = null;

                while ((ZipEntry = ZipStream.GetNextEntry()) != null)    //遍历zip文件里面的所有文件
                {
                    string DirectoryName = "";
                    string PathToZipFile = "";
                    PathToZipFile = ZipEntry.Name;
                    if (PathToZipFile != "")
                        DirectoryName = Path.GetDirectoryName(PathToZipFile) + "\\";
                    string FileName = Path.GetFileName(PathToZipFile);
                    string EntryFullPath = Path.GetFullPath(TargetDirectory + DirectoryName + FileName);
                    // An entry such as "..\x.txt" resolves above TargetRoot and is skipped without
                    // being extracted.
                    if (!EntryFullPath.StartsWith(TargetRoot, StringComparison.OrdinalIgnoreCase))
                        continue;
                    Directory.CreateDirectory(TargetDirectory + DirectoryName);
                    // Directory entries have an empty file name, so for them only the folder is
                    // created.
                    if (FileName != "")
                    {
                        // Writes when overwriting is allowed or the file does not yet exist; with
                        // OverWrite false an existing file is kept and the entry's data is
                        // skipped.
                        if ((File.Exists(TargetDirectory + DirectoryName + FileName) && OverWrite) || (!File.Exists(TargetDirectory + DirectoryName + FileName)))
                        {
                            using (FileStream fs = File.Create(TargetDirectory + DirectoryName + FileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // ZipInputStream.Read returns only the current entry's data
                                    // and reaches 0 at that entry's end, which ends this loop.
                                    size = ZipStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                        fs.Write(data, 0, size);
                                    else
                                        break;                                   
                                }
                                fs.Close();
                            }
                        }
                    }
                }
                ZipStream.Close();
            }
        }



        /// <summary>
        /// Sets the Windows FIPS policy flag to 0 if it is not already 0, returning true once the
        /// check and any write complete and false if any step throws.
        /// </summary>
        public static bool ChangeFIPS()
        {
            bool success = false;
            logger.Info("获取注册表");
            Version ver = Environment.OSVersion.Version;
            string version_str = ver.Major.ToString() + "." + ver.Minor.ToString();
            // Version 5.1 keeps the flag as a FipsAlgorithmPolicy value directly under the Lsa
            // key; other versions keep it as an Enabled value under a FipsAlgorithmPolicy subkey.
            if ("5.1".Equals(version_str))
            {
                try
                {
                    RegistryKey LocalMachine = Registry.LocalMachine;
                    // Opened writable so SetValue can change the value in the same handle.
                    RegistryKey regedit = LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                    if (regedit.GetValue("FipsAlgorithmPolicy").ToString().Equals("0"))
                    {
                        logger.Info("值为0");
                    }
                    else
                    {
                        logger.Info("值为1，修改注册表");
                        // Written as a DWORD; the string "0" is stored as the number 0.
                        regedit.SetValue("FipsAlgorithmPolicy", "0", RegistryValueKind.DWord);
                    }
                    LocalMachine.Close();
                    success = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS " + ex);
                    success = false;
                }
            }
            else
            {
                try
                {
                    RegistryKey LocalMachine = Registry.LocalMachine;
                    RegistryKey Enabled = LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", true);
                    if (Enabled.GetValue("Enabled").ToString().Equals("0"))
                    {
                        logger.Info("值为0");
                    }
                    else
                    {
                        logger.Info("值为1，修改注册表");
                        Enabled.SetValue("Enabled", "0", RegistryValueKind.DWord);
                    }
                    LocalMachine.Close();
                    success = true;
                }
                catch (Exception ex)
                {
                    logger.Error("ChangeFIPS " + ex);
                    success = false;
                }
            }
            return success;
        }
    }
}
