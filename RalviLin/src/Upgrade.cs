using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalviLin.Bizlogic;
using RalviLin.Event;

namespace RalviLin
{
    public class Upgrade : BasicMod
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private EventHandler<AssemblyEventArgs> LoadEventEventHandler;
        /// <summary>
        /// Returns the shared object on every path, so callers can tell "no update" only by fields
        /// left unchanged, which is why StartUpgrade clears url first. Exceptions from the request,
        /// parsing or reading updateappname happen outside the try block and reach the caller;
        /// those inside it are logged and swallowed.
        /// </summary>
        public UpdateInfoEntity CheckUpdater(string _Env, Version version)
        {
            var _sternNo = RegHelper.GetKey2();

            // Only a response with success == 1 is processed; any other value returns the object
            // as it was.
            dynamic jsonObj = JsonConvert.DeserializeObject(ResolveJson(GetEnvUrlHead(_Env) + "/mt/pos/version/entry/getNewest?appcode=pos_ls_windows&devicecode=" + _sternNo));
            if (jsonObj.success == 1)
            {
                String updateappname = jsonObj.data.updateappname;
                // If a process named after updateappname with ".exe" removed is running, for
                // example "up.exe" looked up as "up", the check stops without touching the shared
                // fields.
                Process[] processes = Process.GetProcessesByName(updateappname.Replace(".exe", ""));
                if (processes.Length != 0)
                {
                    return UpdateInfo.Instance.updateInfo;
                }
                try
                {
                    // Converting the dynamic value to Version can throw on a malformed string;
                    // that goes to the catch below before any field is written.
                    Version updateversionno = jsonObj.data.updateversionno;
                    String updateupgradetype = jsonObj.data.updateupgradetype;

                    // Result 1 selects the full package: fields come from the non-prefixed
                    // entries, isforce is set to "1", and packagename is taken from the URL's own
                    // file name, so StartUpgrade's file-name test matches by construction for a
                    // non-null URL.
                    if (VersionHelper.VersionJudge(updateupgradetype, version, updateversionno) == 1)
                    {
                        UpdateInfo.Instance.updateInfo.url = jsonObj.data.packageurl;
                        UpdateInfo.Instance.updateInfo.isforce = "1"; ;
                        UpdateInfo.Instance.updateInfo.versionno = jsonObj.data.versionno;
                        UpdateInfo.Instance.updateInfo.upgradetype = jsonObj.data.upgradetype;
                        UpdateInfo.Instance.updateInfo.key = jsonObj.data.packagekey;
                        UpdateInfo.Instance.updateInfo.packagename = Path.GetFileName(UpdateInfo.Instance.updateInfo.url);
                        UpdateInfo.Instance.updateInfo.versiondesc = jsonObj.data.versiondesc;
                    }
                    else if(VersionHelper.VersionJudge(updateupgradetype, version, updateversionno) == 2)
                    {
                        UpdateInfo.Instance.updateInfo.url = jsonObj.data.updatepackageurl;
                        UpdateInfo.Instance.updateInfo.isforce = jsonObj.data.isforce;
                        UpdateInfo.Instance.updateInfo.versionno = jsonObj.data.updateversionno;
                        UpdateInfo.Instance.updateInfo.upgradetype = jsonObj.data.updateupgradetype;
                        UpdateInfo.Instance.updateInfo.key = jsonObj.data.updatepackagekey;
                        UpdateInfo.Instance.updateInfo.packagename = jsonObj.data.updatepackagename;
                        UpdateInfo.Instance.updateInfo.versiondesc = jsonObj.data.versiondesc;
                    }
                    else
                    {
                        // Any other result means no applicable package; fields keep whatever an
                        // earlier call left.
                        return UpdateInfo.Instance.updateInfo;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("CheckUpdater err", ex);
                }

            }
            return UpdateInfo.Instance.updateInfo;
        }
        /// <summary>
        /// Runs the full-or-incremental check and, when it yields a package, launches the upgrade
        /// executable with the window handle written into its config; every exception is logged at
        /// Info level and swallowed.
        /// </summary>
        public void StartUpgrade(string _Env, Version version, IntPtr hWnd)
        {

            try {
                UpdateInfo.Instance.updateInfo.url = "";
                this.CheckUpdater(_Env, version);
                String url = UpdateInfo.Instance.updateInfo.url;

                String packagename = UpdateInfo.Instance.updateInfo.packagename;
                String upgradetype = UpdateInfo.Instance.updateInfo.upgradetype;
                String fileName = Path.GetFileName(url);
                logger.Info("url: " + url + " filename: " + fileName + " packagename: " +packagename);
                // Both the non-empty URL and a file name matching packagename are required; the
                // url is cleared before the check, so when the check found nothing or an updater
                // is still running, values from an earlier check cannot pass this test.
                if (!"".Equals(url) && fileName.Equals(packagename))
                {
                    
                        RegHelper.ChangeFIPS();
                   
                    logger.Info("need updating");
                    String time = RegHelper.GetInstallDir();
                    String path = time + "\\temp\\upgrade";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    XMLUtils.CreatConfig(path, hWnd);
                    String exepath = Pojo.ReleaseEXE(path);//路径
                    logger.Info(exepath);
                    // A null or empty path from ReleaseEXE means nothing is started, with only the
                    // log line above as a trace.
                    if (!String.IsNullOrEmpty(exepath))
                    {
                        // The started process is not awaited; the method returns right after
                        // launching it.
                        Process p = Process.Start(exepath);//启动new step1
                        

                    } 
                }
                else
                {
                    logger.Info("Check updating false--abandon updating");
                    
                }

            }catch(Exception ex)
            {logger.Info("StartUpgrade"+ex);

            }


            
        }



        /// <summary>
        /// Incremental-only variant: uses CheckUpdate, writes the config without a window handle
        /// and releases its executable through ReleaseInEXE. Returns true once the gate passes and
        /// the launch step finishes without exception, even if no executable path came back; false
        /// when no package qualifies or an earlier step throws.
        /// </summary>
        public bool StartUpgrade(string _Env, Version version)
        {
            var _sternNo = RegHelper.GetKey2();
            bool Flag = false;
            try
            {
                UpdateInfo.Instance.updateInfo.url = "";
                // The return value is ignored; results are read from the shared singleton, which
                // CheckUpdate fills only when InVersionJudge agrees.
                CheckUpdate(_Env, version);
                String url = UpdateInfo.Instance.updateInfo.url;
                String packagename = UpdateInfo.Instance.updateInfo.packagename;
                String upgradetype = UpdateInfo.Instance.updateInfo.upgradetype;
                String fileName = Path.GetFileName(url);
                logger.Info("url: " + url + " filename: " + fileName + " packagename: " + packagename);
                if (!"".Equals(url) && fileName.Equals(packagename))
                {

                    RegHelper.ChangeFIPS();

                    String time = RegHelper.GetInstallDir();

                    logger.Info(time);

                    String path = time + "\\temp\\upgrade";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    XMLUtils.CreatConfig(path);
                    String exepath = Pojo.ReleaseInEXE(path);//路径
                    logger.Info(exepath);
                    if (!String.IsNullOrEmpty(exepath))
                    {
                        Process p = Process.Start(exepath);//启动new step1

                    }
                    // Set after Process.Start, so a failure to start leaves the result false.
                    Flag = true;

                }
            }catch(Exception ex)
            {
                logger.Error("StartUpgrade increment err " + ex);

            }

            
            return Flag;
        }
        /// <summary>
        /// Same request as CheckUpdater but without the running-updater check; the yes/no
        /// InVersionJudge only ever fills incremental fields, and on rejection the object is
        /// returned untouched.
        /// </summary>
        public UpdateInfoEntity CheckUpdate(string _Env, Version version)
        {
            var _sternNo = RegHelper.GetKey2();

            dynamic jsonObj = JsonConvert.DeserializeObject(ResolveJson(GetEnvUrlHead(_Env) + "/mt/pos/version/entry/getNewest?appcode=pos_ls_windows&devicecode=" + _sternNo));
            if (jsonObj.success == 1)
            {
                try
                {
                    
                        Version updateversionno = jsonObj.data.updateversionno;

                        String updateupgradetype = jsonObj.data.updateupgradetype;
                    // Fields are written only after both conversions above succeed, so a parse
                    // failure leaves earlier values in place.
                    if (VersionHelper.InVersionJudge(updateupgradetype, version, updateversionno))
                    {
                        
                        UpdateInfo.Instance.updateInfo.url = jsonObj.data.updatepackageurl;
                        UpdateInfo.Instance.updateInfo.isforce = jsonObj.data.isforce;
                        UpdateInfo.Instance.updateInfo.versionno = jsonObj.data.updateversionno;
                        UpdateInfo.Instance.updateInfo.upgradetype = jsonObj.data.updateupgradetype;
                        UpdateInfo.Instance.updateInfo.key = jsonObj.data.updatepackagekey;
                        UpdateInfo.Instance.updateInfo.packagename = jsonObj.data.updatepackagename;
                        UpdateInfo.Instance.updateInfo.versiondesc = jsonObj.data.versiondesc;
                    }
                    
                }
                catch (Exception ex)
                {
                    logger.Error("CheckUpdater err", ex);
                }

            }
            return UpdateInfo.Instance.updateInfo;
        }

      
    }
}
