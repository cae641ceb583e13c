/*
 * Decides whether a newer package should be installed and records which one in shared state. A map
 * is built from AppContext as UpdateUrl/Environment/UpdateFile, read through the JSON resolver and
 * deserialized into a string dictionary keyed by the device code from RegHelper.GetKey2, with
 * "Default" and "Base" entries as fallbacks. GetUpdateUriFromMap yields the manifest URI that
 * ResolveUpdateUri then reads, comparing its versionno with the local executable's file version.
 * On a positive result, ResolveUpdateUri stores an UpdateInfoEntity in
 * UpdateInfo.Instance.updateInfo for later steps to use. The H5 methods repeat the map lookup
 * against the H5 settings and return only the URI.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SelleVan.Bizlogic
{
    /// <summary>
    /// 检查更新工具类
    /// </summary>
    class CheckUpdateUtils : ICheckUpdateUtils
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created once in the constructor and shared by every lookup; ParseJson takes a URI string
        /// and returns the JSON text that the methods deserialize.
        /// </summary>
        private IJsonResolver _JsonResolver;
        public CheckUpdateUtils()
        {
            _JsonResolver = new JsonResolver();
        }
        public string GetMapconfigUri()
        {
            string mapconfigUri = "";
            try
            {
                string updateUrl = AppContext.Instance.UpdateUrl;
                string environment = AppContext.Instance.Environment;
                string updatefile = AppContext.Instance.UpdateFile;
                // All three settings are required, and any missing one is reported as a format
                // error. That exception, like any failure from the Uri constructor, is rewrapped
                // by the catch below, so callers only ever see the outer "获取mapconfig异常"
                // exception.
                if (string.IsNullOrEmpty(updateUrl) || string.IsNullOrEmpty(updatefile) || string.IsNullOrEmpty(environment))
                {
                    throw new UriFormatException("获取mapconfig字段不完整");
                }

                mapconfigUri = new Uri(string.Format("{0}/{1}/{2}", updateUrl, environment, updatefile)).ToString();
            }
            catch (Exception ex)
            {
                throw new UriFormatException("获取mapconfig异常",ex);
            }

            return mapconfigUri;
        }

        public string GetUpdateuri(string MapconfigUri)
        {
            string devicecode = RegHelper.GetKey2();
            string uri = "";
            // The map is a flat JSON object of string to string, with device codes plus "Default"
            // and "Base" entries. Empty or "null" content deserializes to null, and the method
            // then returns "".
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(_JsonResolver.ParseJson(MapconfigUri));
            if (dict != null)
            {
                if (dict.ContainsKey(devicecode))
                {
                    uri = dict.FirstOrDefault(i => i.Key == devicecode).Value;

                }else
                {
                    // FirstOrDefault on a missing key yields a default KeyValuePair, so a map
                    // without "Default" makes this method return null rather than "".
                    uri = dict.FirstOrDefault(i => i.Key == "Default").Value;
                }
            }
            return uri;
        }

        public bool ResolveUpdateUri(string uri, bool Incremental)
        {
            bool res=false;
            try
            {
                // The manifest is read dynamically, so absent fields come back as null instead of
                // throwing here. A null or malformed versionno makes Version.Parse throw, which
                // the outer catch turns into "ResolveUpdateUri err".
                dynamic tmpJsonObject = JsonConvert.DeserializeObject(_JsonResolver.ParseJson(uri));
                string IsIgnortag = tmpJsonObject.isIgnorVersion;
                string remoteVersionstr = tmpJsonObject.versionno;
                // The installed version comes from the file version of FendaTec.exe beside this
                // assembly. A missing file or an unparsable FileVersion throws, and that surfaces
                // as "ResolveUpdateUri err".
                Version localVersion = Version.Parse(FileVersionInfo.GetVersionInfo(Path.Combine(AssemblyDirectory, "FendaTec.exe")).FileVersion);
                Version remoteVersion = Version.Parse(remoteVersionstr);
                string temurl = tmpJsonObject.url;
                string isforcestr = tmpJsonObject.isforce;
                string upgradetype = tmpJsonObject.upgradetype;
                string temkey = tmpJsonObject.packagekey;
                string tempackagename = tmpJsonObject.packagename;
                string temversiondesc = tmpJsonObject.versiondesc;
                UpdateInfoEntity tem = new UpdateInfoEntity { url = temurl, isforce = isforcestr, versionno = remoteVersionstr, upgradetype = upgradetype, key = temkey, packagename = tempackagename, versiondesc = temversiondesc };

                // When isIgnorVersion is "1", any difference counts, including a remote version
                // lower than the local one. Equal versions leave res false.
                if ("1".Equals(IsIgnortag))
                {
                    if (localVersion != remoteVersion)
                    {
                        string processName = tmpJsonObject.appname;
                        // appname must be present, because a null value fails on Replace. The
                        // update is declined while any process with that name (without ".exe") is
                        // running.
                        var processes = Process.GetProcessesByName(processName.Replace(".exe", ""));
                        if (processes.Length != 0)
                        {
                            
                            res = false; 
                        }else
                        {

                            // When Incremental is set, only a manifest whose upgradetype is "1" is
                            // accepted. A full update takes the manifest as is.
                            if (Incremental)
                            {
                                if ("1".Equals(tem.upgradetype))
                                {
                                    UpdateInfo.Instance.updateInfo = tem;
                                    res = true;
                                }
                                else
                                {
                                    res = false;
                                }
                            }else
                            {
                                UpdateInfo.Instance.updateInfo = tem;
                                res = true;
                            }
                        }

                        
                    }

                }else if(Incremental)
                {
                    // Without the ignore flag, VersionHelper.InVersionJudge decides from
                    // upgradetype and both versions whether the incremental package itself
                    // applies.
                    if (VersionHelper.InVersionJudge(upgradetype, localVersion, remoteVersion)){
                        UpdateInfo.Instance.updateInfo = tem;
                        res = true;
                    }
                    else
                    {
                        try
                        {
                            // When the incremental package does not apply, the code may fall back
                            // to the full package that the same manifest describes. This happens
                            // only when upgradetype is "1" and fullversionurl is set.
                            if ("1".Equals(upgradetype))
                            {
                                string fullversionUrl = tmpJsonObject.fullversionurl;
                                if (!string.IsNullOrEmpty(fullversionUrl))
                                {

                                    var remoteFomalvalue = new Version(remoteVersion.Major, remoteVersion.Minor);
                                    var localFomalvalue = new Version(localVersion.Major, localVersion.Minor);

                                    //本地包的相同大版本与增量包的相同大版本不同则改用全量更新
                                    if (localFomalvalue < remoteFomalvalue && localVersion < remoteVersion)
                                    {
                                        // The same tem object is stored and then its url, key,
                                        // packagename and upgradetype are overwritten. upgradetype
                                        // "0" marks a full package, and invoking is set to "1"
                                        // only on these fallback paths.
                                        UpdateInfo.Instance.updateInfo = tem;
                                        UpdateInfo.Instance.updateInfo.url = fullversionUrl;
                                        UpdateInfo.Instance.updateInfo.key = tmpJsonObject.fullpackagekey;
                                        UpdateInfo.Instance.updateInfo.packagename = tmpJsonObject.fullpackagename;
                                        UpdateInfo.Instance.updateInfo.upgradetype = "0";
                                        UpdateInfo.Instance.updateInfo.invoking = "1";
                                        res = true;
                                    }
                                }
                            }

                        }
                        catch (Exception e)//非本地自搭建格式升级包则无此字段
                        {
                            res = false;
                        }
                    }
                }else
                {
                    // A non-incremental check asks VersionHelper.VersionJudge for a verdict: 1
                    // selects the incremental route, 2 a full update, and any other value leaves
                    // res false.
                    switch (VersionHelper.VersionJudge(upgradetype, localVersion, remoteVersion))
                    {
                        case 1:  //增量升级
                            {
                                // GetBaseUpdateInfo is called twice, so the map and the base
                                // manifest are read twice and the stored entity is a second,
                                // separately built instance. If the map has a "Base" entry, its
                                // manifest replaces this one outright.
                                if (GetBaseUpdateInfo() != null)
                                {
                                    //相对路线不是增量更新包直接跳全量更新
                                    UpdateInfo.Instance.updateInfo = GetBaseUpdateInfo();
                                    res = true;
                                    break;
                                }

                                try
                                {
                                    // Without a base entry, the manifest's own full-package fields
                                    // are used with no further version check. If fullversionurl is
                                    // empty, the case ends with res false.
                                    string fullversionUrl = tmpJsonObject.fullversionurl;


                                    if (!string.IsNullOrEmpty(fullversionUrl))
                                    {
                                        UpdateInfo.Instance.updateInfo = tem;
                                        UpdateInfo.Instance.updateInfo.url = fullversionUrl;
                                        UpdateInfo.Instance.updateInfo.key = tmpJsonObject.fullpackagekey;
                                        UpdateInfo.Instance.updateInfo.packagename = tmpJsonObject.fullpackagename;
                                        UpdateInfo.Instance.updateInfo.upgradetype = "0";
                                        UpdateInfo.Instance.updateInfo.invoking = "1";
                                        res = true;
                                    }
                                    break;
                                }
                                catch (Exception e)//非本地自搭建格式升级包则无此字段
                                {
                                    res = false;
                                    break;
                                }
                            }


                        case 2:  //全量升级
                            {
                                // A full update stores the manifest exactly as read.
                                UpdateInfo.Instance.updateInfo = tem;
                                res = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ResolveUpdateUri err",ex);
                
            }

            return res;
        }

        private UpdateInfoEntity GetBaseUpdateInfo()
        {
            // GetBaseuri returns null when "Base" is absent and "" when the map deserializes to
            // null; both end in a null return here.
            var baseuri = GetBaseUriFromMap();
            if (!string.IsNullOrEmpty(baseuri))
            {
                // The base manifest is mapped field for field like the main one. isIgnorVersion,
                // appname and the full-package fields are not read.
                dynamic tmpJsonObject = JsonConvert.DeserializeObject(_JsonResolver.ParseJson(baseuri));

                string remoteVersionstr = tmpJsonObject.versionno;
                string temurl = tmpJsonObject.url;
                string isforcestr = tmpJsonObject.isforce;
                string upgradetype = tmpJsonObject.upgradetype;
                string temkey = tmpJsonObject.packagekey;
                string tempackagename = tmpJsonObject.packagename;
                string temversiondesc = tmpJsonObject.versiondesc;
                UpdateInfoEntity tem = new UpdateInfoEntity
                {
                    url = temurl,
                    isforce = isforcestr,
                    versionno = remoteVersionstr,
                    upgradetype = upgradetype,
                    key = temkey,
                    packagename = tempackagename,
                    versiondesc = temversiondesc
                };

                return tem;

            }


            return null;

        }



        public string GetUpdateUriFromMap()
        {
            // GetMapconfigUri throws rather than returning an empty string, so the map's own
            // errors reach the caller as its UriFormatException.
            var mapconfigUri = GetMapconfigUri();
            if (string.IsNullOrEmpty(mapconfigUri))
            {
                throw new UriFormatException("没有获取到mapconfig");
            }

            return GetUpdateuri(mapconfigUri);
        }

        private string GetBaseUriFromMap()
        {
            var mapconfigUri = GetMapconfigUri();
            if (string.IsNullOrEmpty(mapconfigUri))
            {
                throw new UriFormatException("没有获取到mapconfig");
            }

            return GetBaseuri(mapconfigUri);
        }

        private string GetBaseuri(string mapconfig)
        {
            string devicecode = RegHelper.GetKey2();
            string uri = "";
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(_JsonResolver.ParseJson(mapconfig));
            if (dict != null)
            {
                // Device codes play no part here, since only the shared "Base" entry is looked up.
                uri = dict.FirstOrDefault(i => i.Key == "Base").Value;
            }
            return uri;
        }



        public string H5CheckUpdate()
        {
            var uri = GetUpdateUriH5();
            // Both a missing device or "Default" entry (null) and an empty value are reported as a
            // format error.
            if (string.IsNullOrEmpty(uri))
            {
                throw new UriFormatException("没有获取到升级uri");
            }

            return uri;
        }


        private string GetUpdateUriH5()
        {
            string uri = "";
            string map = GetMapH5();
            string devicecode = RegHelper.GetKey2();
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(_JsonResolver.ParseJson(map));

            // dict is used without a null check, so map content that deserializes to null throws
            // here instead of yielding an empty string.
            if (dict.ContainsKey(devicecode))
            {
                uri = dict.FirstOrDefault(i => i.Key == devicecode).Value;
            }
            else
            {
                uri = dict.FirstOrDefault(i => i.Key == "Default").Value;
            }

            return uri;
        }

        private string GetMapH5()
        {
            string mapconfigUri = "";
            try
            {
                // This mirrors GetMapconfigUri, but reads the H5 URL and file settings while
                // sharing the same Environment.
                string updateUrl = AppContext.Instance.H5UpdateUrl;
                string environment = AppContext.Instance.Environment;
                string updatefile = AppContext.Instance.H5UpdateFile;
                if (string.IsNullOrEmpty(updateUrl) || string.IsNullOrEmpty(updatefile) || string.IsNullOrEmpty(environment))
                {
                    throw new UriFormatException("获取mapconfig字段不完整");
                }

                mapconfigUri = new Uri(string.Format("{0}/{1}/{2}", updateUrl, environment, updatefile)).ToString();
            }
            catch (Exception ex)
            {
                throw new UriFormatException("获取mapconfig异常", ex);
            }

            return mapconfigUri;
        }

        /// <summary>  
        /// 获取程序集(exe/dll)所在目录的绝对路径  
        /// </summary>  
        public string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }
    }
}
