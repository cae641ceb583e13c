/*
 * Checks and applies updates for one html front-end type. Update downloads and parses the remote
 * config, reads the installed version from the local copy of the same file, and calls
 * BuildDownloadList only when the remote html_version is newer. BuildDownloadList starts an
 * asynchronous package download and returns at once. Hash check, extraction, optional backup and
 * copying over the install folder all run later in the completion handler. The caller learns every
 * outcome through the listener as a ServiceResult, either a failure with an error code or a
 * progress step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using FendaTec.Entity;
using FendaTec.Core;
using System.IO;
using FendaTec.Bizlogic;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Utils;

namespace FendaTec.Update
{
    public class WebUpdater
    {
        public void Update(String type, Action<ServiceResult> listener)
        {
            
            // Only names defined in HtmlTypeEnums pass, compared case-sensitively, so a name that
            // differs only in case is rejected.
            if (Enum.GetNames(typeof(FendaTec.Enums.HtmlTypeEnums)).Contains(type) == false)
            {
                if (listener != null)
                {
                    listener(new ServiceResult
                    {
                        IsSuccess = false,
                        ErrorMessge = "当前类型不支持",
                        errorCode = ErrorCode.HtmlUpdate_nosupport.GetHashCode().ToString()
                    });
                }
                return;
            }

                UpdateContext context = new UpdateContext();

           
            // Placeholders 0 to 2 take the type, the environment and the file name, so the config
            // and later the package come from the same server folder.
            var uri = new Uri(string.Format(context.UpdateServerPath, type, FendaTec.Bizlogic.AppContext.Instance.Environment, context.UpdateServerFile));
            IDownloader downloader = new Downloader();
            // Download exceptions are not caught here, so they propagate to the caller without any
            // listener call.
            byte[] data = downloader.DownloadData(uri);

            context.UpdateInfoTextInMemory = Encoding.UTF8.GetString(data);
            context.UpdateInfo = XMLSerializeHelper.XmlDeserializeFromString<WebUpdateInfo>(context.UpdateInfoTextInMemory);
            if (context.UpdateInfo == null)
            {
                Trace.TraceError("未能成功加载html升级信息");

                if (listener != null)
                {
                    listener(new ServiceResult
                    {
                        IsSuccess = false,
                        ErrorMessge = "未能成功加载html升级信息",
                        errorCode = ErrorCode.HtmlUpdate_loadinfo.GetHashCode().ToString()
                    });
                }
                return;
            }
            // Null covers several cases alike: an unknown html folder, a missing or unreadable
            // local file, or an unparseable version.
            context.CurrentVersion = GetLocalVersion(type, context.UpdateServerFile);
            if (context.CurrentVersion==null)
            {
                if (listener != null)
                {
                    listener(new ServiceResult
                    {
                        IsSuccess = false,
                        ErrorMessge = "未能成功获取本地版本",
                        errorCode = ErrorCode.HtmlUpdate_noversion.GetHashCode().ToString()
                    });
                }
                return;
            }
            // An empty minimum skips this check. Example: minimum 2.0 with installed 1.5 marks the
            // version too low, and HasUpdate keeps its default false, so nothing is downloaded.
            if (!string.IsNullOrEmpty(context.UpdateInfo.html_minimum_version) &&
                context.CurrentVersion < new Version(context.UpdateInfo.html_minimum_version))
            {
                context.CurrentVersionTooLow = true;
                string message = string.Format("当前应用程序版本过低，无法升级。要求最低版本：{0}，当前版本：{1}。",
                        context.UpdateInfo.html_minimum_version, context.CurrentVersion);
                Trace.TraceWarning(message);
                 

                if (listener != null)
                {
                    listener(new ServiceResult
                    {
                        IsSuccess = false,
                        ErrorMessge = message,
                        errorCode = ErrorCode.HtmlUpdate_lowestversion.GetHashCode().ToString()
                    });
                }
               
            }
            else
            {
                // Example: installed 1.2.0 and remote 1.3.0 give true. Equal versions give false,
                // so no package is fetched.
                context.HasUpdate = new Version(context.UpdateInfo.html_version) > context.CurrentVersion;
                Trace.TraceInformation("已找到升级：" + context.HasUpdate);
            }

            if (context.HasUpdate)
            {
                BuildDownloadList(type, context, listener);
            }
        }

      
        /// <summary>
        /// Only the setup before DownloadFileAsync runs on the caller's thread. Unzip and backup
        /// folders sit under a per-run TaskID folder inside TempPath, so separate runs don't share
        /// them.
        /// </summary>
        private void BuildDownloadList(string type, UpdateContext context, Action<ServiceResult> listener)
        {

            var uri = new Uri(string.Format(context.UpdateServerPath, type, FendaTec.Bizlogic.AppContext.Instance.Environment, context.UpdateInfo.package_name));
            // Rejects a package_name that resolves outside TempPath, such as one with .. segments
            // or a rooted path, before anything is written.
            if (!IsUnderDirectory(context.TempPath, Path.Combine(context.TempPath, context.UpdateInfo.package_name)))
            {
                Trace.TraceError("升级包名无效：" + context.UpdateInfo.package_name);
                listener?.Invoke(new ServiceResult()
                {
                    IsSuccess = false,
                    ErrorMessge = "升级包名无效",
                    errorCode = ErrorCode.HtmlUpdate_loadinfo.GetHashCode().ToString()
                });
                return;
            }
            Downloader httpDown = new Downloader();
            // The client is assigned directly and DownloadData is not used. As a result,
            // CreateWebClient's headers, cache policy, proxy and credentials don't apply here, and
            // no decompression happens.
            httpDown.client = new System.Net.WebClient();
            // cache holds the last reported percentage, so the listener gets one message per
            // percentage change. Because it starts at 0, an initial 0% event is not reported.
            int cache = 0;
            httpDown.Handler = (progressPercentage, bytesReceived, totalBytesToReceive) =>
            {
                Trace.WriteLine($"{progressPercentage}%,recv:{bytesReceived},total:{totalBytesToReceive}");
                if (progressPercentage != cache)
                {
                    cache = progressPercentage;
                    listener?.Invoke(new ServiceResult() { Data = new { progress = progressPercentage, status = (int)FendaTec.Enums.ProcessStatus.download }, IsSuccess = true });
                    
                }
               
            };
            httpDown.client.DownloadProgressChanged += (s, e) =>
            {
                httpDown.Handler?.Invoke(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
            };
            httpDown.client.DownloadFileCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    Trace.TraceError("升级包下载失败：" + e.Error.Message);
                    listener?.Invoke(new ServiceResult()
                    {
                        IsSuccess = false,
                        ErrorMessge = "文件下载失败",
                        errorCode = ErrorCode.HtmlUpdate_md5checkfail.GetHashCode().ToString()
                    });
                }
                if (e.Error == null)
                {
                    context.DownloadFile = Path.Combine(context.TempPath, context.UpdateInfo.package_name);
                    // A false result stops the handler without any listener call, so the caller
                    // gets no final status.
                    if (!RegHelper.ChangeFIPS())
                        return;
                    // md 5 校验
                    var md5 =FileHelper.GetMD5HashFromFile(context.DownloadFile);
                    // The comparison is exact and case-sensitive, so the configured md5 must match
                    // the casing FileHelper produces.
                    if (!context.UpdateInfo.md5.Equals(md5))
                    {
                        listener?.Invoke(new ServiceResult()
                        {
                            IsSuccess=false,
                            ErrorMessge = "文件下载失败",
                            errorCode = ErrorCode.HtmlUpdate_md5checkfail.GetHashCode().ToString()
                        });
                        return;
                    }
                    // From here, progress is a phase counter rather than a percentage: 100 for
                    // unzip, 200 for checking, and 300 and 400 for installing, each paired with a
                    // status value.
                    listener?.Invoke(new ServiceResult() { Data = new { progress = 100, status = (int)FendaTec.Enums.ProcessStatus.unzip }, IsSuccess = true });
                    string unzippath = Path.Combine(context.TempPath, context.TaskID, context.UnZipPath);
                    if (!Directory.Exists(unzippath))
                    {
                        Directory.CreateDirectory(unzippath);
                    }

                    FileHelper.UnZip(context.DownloadFile, unzippath, true);
                    listener?.Invoke(new ServiceResult() { Data = new { progress = 200, status = (int)FendaTec.Enums.ProcessStatus.checking }, IsSuccess = true });

                    #region 文件处理备份 升级
                    //获取路径中所有文件
                    List<string> upFileList = Directory.GetFiles(unzippath, "*", SearchOption.AllDirectories).ToList<string>();
                    //升级覆盖位置
                    string coverpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, context.UpdateInfo.cover_path);
                    // This check runs after unzipping but before any install file is touched. A
                    // cover_path that escapes BaseDirectory ends the run and leaves the extracted
                    // files in temp.
                    if (!IsUnderDirectory(AppDomain.CurrentDomain.BaseDirectory, coverpath))
                    {
                        Trace.TraceError("升级覆盖目录无效：" + context.UpdateInfo.cover_path);
                        listener?.Invoke(new ServiceResult()
                        {
                            IsSuccess = false,
                            ErrorMessge = "升级覆盖目录无效",
                            errorCode = ErrorCode.HtmlUpdate_loadinfo.GetHashCode().ToString()
                        });
                        return;
                    }
                    //备份
                    if (context.UpdateInfo.roll_backup == true)
                    {
                        string backpath = Path.Combine(context.TempPath, context.TaskID, context.BackPath);
                        if (!Directory.Exists(backpath))
                        {
                            Directory.CreateDirectory(backpath);
                        }

                        upFileList.ForEach(i =>
                        {
                            // 如果文件存在，开始备份
                            string upfile = i.Replace(unzippath, coverpath);
                            if (File.Exists(upfile))
                            {
                                File.Copy(upfile, i.Replace(unzippath, backpath), true);
                            }
                        });
                    }
                    listener?.Invoke(new ServiceResult() { Data = new { progress = 300, status = (int)FendaTec.Enums.ProcessStatus.installing }, IsSuccess = true });
                    //执行升级替换
                    upFileList.ForEach(i =>
                    {
                        string upfile = i.Replace(unzippath, coverpath);
                        //目录不存在先创建目录
                        if (!Directory.Exists(Path.GetDirectoryName(upfile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(upfile));
                        }

                        File.Copy(i, upfile, true);
                       

                    });
                    listener?.Invoke(new ServiceResult() { Data = new { progress = 400, status = (int)FendaTec.Enums.ProcessStatus.installing }, IsSuccess = true });
                    #endregion

                }
            };
            //创建保存目录
            if (!Directory.Exists(context.TempPath))
            {
                Directory.CreateDirectory(context.TempPath);
            }

            if (File.Exists(Path.Combine(context.TempPath, context.UpdateInfo.package_name)))
            {
                File.Delete(Path.Combine(context.TempPath, context.UpdateInfo.package_name));
            }
                        
            httpDown.client.DownloadFileAsync(uri, Path.Combine(context.TempPath, context.UpdateInfo.package_name));
            
         }

        /// <summary>
        /// Both paths are made absolute and given exactly one trailing separator, then
        /// prefix-compared case-insensitively. Example: base C:\app\temp and path C:\app\temp2\x
        /// become C:\app\temp\ and C:\app\temp2\x\, which don't match. The base directory itself
        /// does count as under itself.
        /// </summary>
        private static bool IsUnderDirectory(string baseDir, string path)
        {
            char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = Path.GetFullPath(baseDir).TrimEnd(seps) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(seps) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Enum.Parse(...).GetType() yields the enum type, whose field named type carries the
        /// HtmlPathAttribute that picks the folder under BaseDirectory\Html. A type without that
        /// attribute returns null.
        /// </summary>
        private Version GetLocalVersion(string type,String filename) {
            object[] attrs = Enum.Parse(typeof(FendaTec.Enums.HtmlTypeEnums), type).GetType().GetField(type).GetCustomAttributes(typeof(HtmlPathAttribute), true);
            if (attrs.Length > 0)
            {
                var filepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Html", ((HtmlPathAttribute)attrs[0]).path,filename);
                if (File.Exists(filepath) == false) {
                    return null;
                }
                string str = string.Empty;
                using (StreamReader file = File.OpenText(filepath))
                {
                    str = file.ReadToEnd();
                }
                var obj = XMLSerializeHelper.XmlDeserializeFromString<WebUpdateInfo>(str);
                if (obj == null)
                    return null;
                
                if (Version.TryParse(obj.html_version, out Version version))
                {
                    return version;
                }
                else
                {
                    return null;
                }
            }
            else
            { 
                return null;
            }
            
        }




    }
}
