/*
 * Runs the two update checks exposed through ICheckUpdateBegin. CheckUpdate asks CheckUpdateUtils
 * for an update address and has it resolve that address. When an update exists, Releaser writes
 * the updater program to the assembly directory and the updater is started as a separate process.
 * CheckUpdateH5 can show a splash window, fetches the H5 configuration through JsonResolver as
 * JSON converted from XML, and passes the package hash and download address to HTMLUpdater when
 * the remote version is newer. Both methods catch every exception, log only its message at Info
 * level, and report failure as false.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using SelleVan.Interface;
using SelleVan.SplashScreen;

namespace SelleVan.Bizlogic
{
    /// <summary>
    /// 主入口类，主要是检查更新和升级工具的升级
    /// </summary>
    public class CheckUpdateBegin : ICheckUpdateBegin
    {
        /// <summary>
        /// 实例化日志
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 释放资源
        /// </summary>
        private IReleaser _Releaser;

        /// <summary>
        /// 检查更新的对方
        /// </summary>
        private ICheckUpdateUtils _CheckUpdateUtils;

        /// <summary>
        /// Json解析接口
        /// </summary>
        private IJsonResolver _JsonResolver;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckUpdateBegin()
        {
            // The three collaborators are created once here and shared by both methods; nothing
            // else in this class replaces them.
            _Releaser = new Releaser();
            _CheckUpdateUtils = new CheckUpdateUtils();
            _JsonResolver = new JsonResolver();
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="situation">0为表示启动执行的检查</param>
        /// <param name="dynamicFormDllPath">弹出的更新窗口所在的DLL文件路径</param>
        /// <param name="dynamicFormNameSpace">弹出的更新窗口所在的路径DLL程序集的路径</param>
        /// <param name="findWindowsName">查找窗口的名称，因公司名变换，所以该参数应当可选</param>
        public bool CheckUpdate(string situation, string dynamicFormDllPath = "", string dynamicFormNameSpace = "", string findWindowsName = "FendaTec")
        {
            try
            {
                //第一步，检查更新
                string url = _CheckUpdateUtils.GetUpdateUriFromMap();
                //是不是启动时自动执行的检查更新
                //检查是否有更新，并解析更新文件的结果，得到结果能对其解析
                bool isAllAuto = "0".Equals(situation) ? true : false;
                // Only the exact string "0" marks a start-up check, so isAllAuto is true for "0"
                // and false for null, "" or "1"; the flag goes to both ResolveUpdateUri and
                // ReleaseUpdateFiles.
                Boolean bret = _CheckUpdateUtils.ResolveUpdateUri(url, isAllAuto);
                if (bret) //判断是否有更新文件
                {
                    RegHelper.ChangeFIPS();

                    //解析url，然后释放更新工具
                    string localCacheDir = _CheckUpdateUtils.AssemblyDirectory;
                    // The address is read from the UpdateInfo singleton rather than from url; an
                    // empty value throws, which the catch below turns into a false result.
                    if (string.IsNullOrEmpty(UpdateInfo.Instance.updateInfo.url))
                    {
                        throw new UriFormatException("路径为空");
                    }
                    //更新文件地址，升级工具的exe程序路径
                    string updaterFile = _Releaser.ReleaseUpdateFiles(localCacheDir, isAllAuto, dynamicFormDllPath, dynamicFormNameSpace, findWindowsName);
                    if (string.IsNullOrEmpty(updaterFile))
                    {
                        throw new System.IO.FileNotFoundException("释放出来的的路径为空");
                    }

                    //第三步，启动新的升级工具
                    Process.Start(updaterFile);

                    // True means only that the updater process was started, not that the update
                    // finished.
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.Info(e.Message);
            }
            return false;
        }


        /// <summary>
        /// h5自动检测更新
        /// </summary>
        /// <param name="showForm">是否显示启动界面</param>
        public bool CheckUpdateH5(bool showForm, string dynamicFormDllPath = "", string dynamicFormNameSpace = "")
        {
            //启动启动界面
            Splasher splasher = new Splasher(dynamicFormDllPath, dynamicFormNameSpace);
            bool bret = false;
            try
            {
                if (showForm)
                {
                    splasher.Show();
                }
                string xmlResult = _CheckUpdateUtils.H5CheckUpdate();
                // The string returned by H5CheckUpdate is used as the address that ParseJsonXml
                // requests, and the reply must be XML with a Config root element.
                dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(_JsonResolver.ParseJsonXml(xmlResult));
                //md5 获取
                string strMd5 = jsonObj.Config.md5;
                //取升级地址  
                string downloadurl = jsonObj.Config.downloadurl;
                // truncheck is compared case-sensitively below, so "True" does not trigger an
                // update; a missing truncheck or environment field makes the comparison throw and
                // the method return false.
                string truncheck = jsonObj.Config.truncheck;
                string environment = jsonObj.Config.environment;
                // A missing verison field defaults to "1.0"; for example, a remote 2.1 against a
                // local AppContext.Instance.H5Version of 2.0 passes the strictly-greater test,
                // while 2.0 against 2.0 does not.
                Version currentH3Version = Version.Parse((string)(jsonObj.Config.verison ?? "1.0"));
                //强制更新
                if (truncheck.Equals("true") && AppContext.Instance.Environment.ToLower().Equals(environment.ToLower()) && currentH3Version > Version.Parse(AppContext.Instance.H5Version))
                {
                    HTMLUpdater htmlupdate = new HTMLUpdater();
                    bret = htmlupdate.UpdateH5(strMd5, downloadurl);
                }
            }
            catch (Exception e)
            {
                logger.Info(e.Message);

            }
            //关闭启动界面
            System.Threading.Thread.Sleep(1800);
            // The splash is closed after a fixed 1.8 second pause, which also happens when
            // showForm is false or the check threw.
            splasher.Close();
            return bret;
        }
    }
}
