/*
 * Gathers a snapshot of the install's state and posts it through ResponserBury to an analytics
 * endpoint chosen by environment. The snapshot is a string dictionary holding the base directory,
 * drive total and free bytes, the device code, the entry assembly's file version, update settings
 * from the shared AppContext, the OS version and the H5 page version. The update and install
 * methods build nearly the same keys; they differ in the time key, the operation value and whether
 * updateInfo.xml is read. Both log and swallow every exception, so a failed report never reaches
 * the caller. Drive sizes come from two helpers that return 0 instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FendaTec.Bizlogic;
using FendaTec.Core;

namespace FendaTec.Utils
{
    //埋点工具类

    class BuryPointUtils
    {
        /// <summary>
        /// Set by the constructor and used only to log the post result and any exception; the class
        /// holds no other state.
        /// </summary>
        private log4net.ILog logger;

        public BuryPointUtils(log4net.ILog logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// _更新埋点
        /// </summary>
        /// <param name="type"></param>
        public void UpdateBuryPoint(string type)
        {
            // Any failure below is logged and dropped, so the report is either sent whole or not
            // at all, and no exception propagates. Examples are a null Environment, an unreadable
            // file, a bad FileVersion or a failing post.
            try
            {
                // Dictionary.Add throws on a duplicate key, so each key must appear once; a
                // repeated name would abort the whole report through the catch.
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("business", "收银机-升级数据收集");
                pars.Add("businesscode", "posupdatedatacollect");
                pars.Add("rootpath", AppDomain.CurrentDomain.BaseDirectory);
                pars.Add("sdsize", GetSDSize(AppDomain.CurrentDomain.BaseDirectory).ToString());
                pars.Add("sdavaliablesize", GetSDAvaliableSize(AppDomain.CurrentDomain.BaseDirectory).ToString());
                pars.Add("updatetype", type);
                pars.Add("devicecode", RegHelper.GetKey2(false));
                pars.Add("updatetime", DateTime.Now.ToString());
                // Parsing through Version normalizes the file version text; a null or malformed
                // FileVersion throws here, and the catch then skips the report.
                pars.Add("versioninfo", new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion).ToString());
                pars.Add("appcode", AppContext.Instance.ServiceCode);
                pars.Add("oemupdateuri", AppContext.Instance.OemUpdateuri);
                pars.Add("oemupdatefile", AppContext.Instance.OemUpdatefile);
                pars.Add("oemH5updateuri", AppContext.Instance.OemH5Updateuri);
                pars.Add("oemH5updatefile", AppContext.Instance.OemH5Updatefile);
                pars.Add("opsystem", Environment.OSVersion.Version.ToString());
                // Only an exact "1" yields "new"; null or any other value reports "old".
                pars.Add("terminal", "1".Equals(AppContext.Instance.Versioninfo) ? "new" : "old");
                pars.Add("operation", "update");

                // The H5 version is the top-level version property of Html/config.json under the
                // base directory; when the file is absent the field is sent as an empty string.
                string H5ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html", "config.json");
                string H5Version = string.Empty;
                if (File.Exists(H5ConfigPath))
                {
                    using (StreamReader sr = File.OpenText(H5ConfigPath))
                    {
                        dynamic data = JsonConvert.DeserializeObject(sr.ReadToEnd());

                        H5Version = data.version;

                    }
                }
                pars.Add("H5Version", H5Version);
                // The raw text of temp/upgrade/updateInfo.xml is sent unparsed; a missing file
                // gives an empty updateinfo, so the key is always present.
                string directPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "upgrade", "updateInfo.xml");
                if (File.Exists(directPath))
                {
                    using (StreamReader sr = File.OpenText(directPath))
                    {
                        pars.Add("updateinfo", sr.ReadToEnd());
                    }
                }
                else
                {

                    pars.Add("updateinfo", "");
                }

                // GetEnvUrlHead picks the endpoint from AppContext's Environment; the response is
                // only logged, never inspected.
                var rsp3 = new ResponserBury().RequestDataPost(GetEnvUrlHead(), pars);
                logger.Info(rsp3);
            }
            catch (Exception ex)
            {
                logger.Error("UpdateBuryPoint", ex);
            }
        }

        /// <summary>
        /// _安装埋点
        /// </summary>
        public void InstallBuryPoint()
        {
            try
            {
                // Builds the same fields as UpdateBuryPoint except that there is no updatetype,
                // installtime replaces updatetime, operation is "install" and updateinfo is always
                // empty.
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("business", "收银机-升级数据收集");
                pars.Add("businesscode", "posupdatedatacollect");
                pars.Add("rootpath", AppDomain.CurrentDomain.BaseDirectory);
                pars.Add("sdsize", GetSDSize(AppDomain.CurrentDomain.BaseDirectory).ToString());
                pars.Add("sdavaliablesize", GetSDAvaliableSize(AppDomain.CurrentDomain.BaseDirectory).ToString());
                pars.Add("devicecode", RegHelper.GetKey2(false));
                pars.Add("installtime", DateTime.Now.ToString());
                pars.Add("versioninfo", new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion).ToString());
                pars.Add("appcode", AppContext.Instance.ServiceCode);
                pars.Add("oemupdateuri", AppContext.Instance.OemUpdateuri);
                pars.Add("oemupdatefile", AppContext.Instance.OemUpdatefile);
                pars.Add("oemH5updateuri", AppContext.Instance.OemH5Updateuri);
                pars.Add("oemH5updatefile", AppContext.Instance.OemH5Updatefile);
                pars.Add("opsystem", Environment.OSVersion.Version.ToString());
                pars.Add("terminal", "1".Equals(AppContext.Instance.Versioninfo) ? "new" : "old");
                pars.Add("operation", "install");

                string H5ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html", "config.json");
                string H5Version = string.Empty;
                if (File.Exists(H5ConfigPath))
                {
                    using (StreamReader sr = File.OpenText(H5ConfigPath))
                    {
                        dynamic data = JsonConvert.DeserializeObject(sr.ReadToEnd());

                        H5Version = data.version;

                    }
                }
                pars.Add("updateinfo", "");
                pars.Add("H5Version", H5Version);
                var rsp3 = new ResponserBury().RequestDataPost(GetEnvUrlHead(), pars);
                logger.Info(rsp3);
            }
            catch (Exception ex)
            {
                logger.Error("InstallBuryPoint", ex);
            }
        }

        /// <summary>
        /// 获取环境头地址
        /// </summary>
        private string GetEnvUrlHead()
        {
            string UrlHead = "";
            // ToLower makes the match case-insensitive, e.g. "PRO" selects the pro host. An
            // unknown name falls to default and returns an empty string. A null Environment throws
            // a NullReferenceException, which the callers' catch blocks log.
            switch (AppContext.Instance.Environment.ToLower())
            {
                case "vip":
                    UrlHead = "http://hm2vip.analytics.example/hm.gif";
                    break;

                case "pet":
                    UrlHead = "http://hm2pet.analytics.example/hm.gif";
                    break;

                case "pro":
                    UrlHead = "http://hm2.analytics.example/hm.gif";
                    break;

                case "sit":
                    UrlHead = "http://hm2sit.analytics.example/hm.gif";
                    break;

                case "pre":
                    UrlHead = "http://hm2pre.analytics.example/hm.gif";
                    break;

                case "dev":
                    UrlHead = "http://hm2dev.analytics.example/hm.gif";
                    break;

                case "uat":
                    UrlHead = "http://hm2uat.analytics.example/hm.gif";
                    break;

                case "sim":
                    UrlHead = "http://hm2sim.analytics.example/hm.gif";
                    break;

                case "fat":
                    UrlHead = "http://hm2fat.analytics.example/hm.gif";
                    break;

                default:
                    break;
            }
            return UrlHead;
        }

        /// <summary>
        /// Takes the drive letter from the text before the first colon, e.g. "D:\Pos\" becomes
        /// "D:\", and returns that drive's TotalSize. A path with no colon, such as a UNC path,
        /// matches no drive and yields 0. Any exception, for example from a drive that is not
        /// ready, also yields 0.
        /// </summary>
        public long GetSDSize(string path)
        {
            long SDSize = 0;

            try
            {
                string rootName = path.Split(':')[0];

                rootName += ":\\";

                foreach (DriveInfo item in DriveInfo.GetDrives())
                {
                    // The comparison ignores case, so a lowercase drive letter in the path still
                    // matches DriveInfo's name.
                    if (string.Equals(item.Name, rootName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SDSize = item.TotalSize;
                    }
                }
            }
            catch (Exception)
            {
            }
            return SDSize;
        }

        /// <summary>
        /// Uses the same drive lookup as GetSDSize but returns TotalFreeSpace, which counts free
        /// bytes regardless of per-user quota; it gives 0 on no match or on error.
        /// </summary>
        private long GetSDAvaliableSize(string path)
        {
            long SDSize = 0;

            try
            {
                string rootName = path.Split(':')[0];

                rootName += ":\\";

                foreach (DriveInfo item in DriveInfo.GetDrives())
                {
                    if (string.Equals(item.Name, rootName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SDSize = item.TotalFreeSpace;
                    }
                }
            }
            catch (Exception)
            {
            }
            return SDSize;
        }
    }
}
