/*
 * Exposes device and host operations as mapped service classes, each with one attribute-marked
 * method that takes a dynamic request and usually returns a ServiceResult whose Data carries the
 * answer under Key. Most read local facts (OS version, model, entry-assembly file version, service
 * code, free disk space, IPv4 address) or act on the machine (autostart registry value, show
 * desktop, browser, file dialog, system time, exit). Downloads are written into a Downloads folder
 * beside the executable, and GetDownloadFiles opens its dialog in that same folder. Shared state
 * lives in AppContext.Instance and EnvironmentCache.Instance, which several methods read or set.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Utils;
using FendaTec.Entity;
using FendaTec.Bizlogic;
using FendaTec.Config;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using FendaTec.Common;
using Microsoft.Win32;
using FendaTec.Services.AI;

namespace FendaTec.Services
{
    /// <summary>
    /// Holds two request-time values as plain strings, with no parsing or checks.
    /// </summary>
    public class ShopBasicDataResult
    {
        public string RequestTime { get; set; }

        public string GroupRequestTime { get; set; }
    }

    public class DeviceInfoService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetDeviceId(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            // Builds a Major.Minor string, e.g. Major 10 and Minor 0 give "10.0"; build and
            // revision numbers are dropped.
            Version osVer = Environment.OSVersion.Version;
            EnvironmentCache.Instance.OSVer = osVer.Major.ToString() + "." + osVer.Minor.ToString();
            // The caller receives only the OS version; the device code cached on the next line is
            // not part of the reply.
            result.Data = new { Data = EnvironmentCache.Instance.OSVer };
            EnvironmentCache.Instance.DeviceUniqueCode = RegHelper.GetKey2(false);
            return result;
        }
    }

    [ServiceMapper(Mapper = "GetDeviceModel")]
    public class DeviceModelGetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetDeviceModel(dynamic obj)
        {
            // A fixed answer: every call reports "WINDOWS", and IsSuccess is left at its default.
            return new ServiceResult() { Data = new { Key = "WINDOWS" } };
        }
    }

    [ServiceMapper(Mapper = "GetVersionInfo")]
    public class VersionInfoGetterService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult GetVersionInfo(dynamic obj)
        {
            // Reads the file version of the entry assembly's file; passing it through Version
            // normalizes it, e.g. "1.02.3" becomes "1.2.3", and a missing or non-numeric
            // FileVersion throws.
            Assembly ass = System.Reflection.Assembly.GetEntryAssembly();
            return new ServiceResult()
            {
                Data = new { Key = new Version(FileVersionInfo.GetVersionInfo(ass.Location).FileVersion).ToString() }
            };
        }
    }

    [ServiceMapper(Mapper = "GetServiceCode")]
    public class ServiceCodeGetterService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter]
        public ServiceResult GetServiceCode(dynamic obj)
        {
            // A null or empty service code is reported as "000000", so callers never receive an
            // empty Key.
            return new ServiceResult()
            {
                Data = new { Key = string.IsNullOrEmpty(AppContext.Instance.ServiceCode) ? "000000" : AppContext.Instance.ServiceCode }
            };
        }
    }

    [ServiceMapper(Mapper = "SetAutoLaunch")]
    public class AutoLaunchSetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void SetAutoLaunch(dynamic obj)
        {
            try
            {
                // request selects the action: "1" registers the executable path, "0" overwrites
                // the value with an empty string, and any other value changes nothing beyond
                // opening or creating the key.
                string request = obj.request;
                string appPath = Application.ExecutablePath;
                // Opens the machine-wide Run key under HKEY_LOCAL_MACHINE; CreateSubKey opens it
                // when present or creates it, and needs write access there.
                RegistryKey currentUser = Registry.LocalMachine;
                RegistryKey run = currentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");

                switch (request)
                {
                    case "1":
                        run.SetValue("FendaTec2ShutDown", appPath);
                        break;
                    case "0":
                        run.SetValue("FendaTec2ShutDown", "");
                        break;
                }

                run.Close();
                currentUser.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the method has no return value to report them.
                LogHelper.Error("SetAutoLaunch err", ex);
            }
        }
    }

    [ServiceMapper(Mapper = "GetAutoLaunch")]
    public class AutoLaunchGetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetAutoLaunch(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            string isAutoLaunch = string.Empty;
            try
            {
                isAutoLaunch = RegHelper.GetAutoLaunch();
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetAutoLaunch err", ex);
            }
            // IsSuccess means autostart is on: an empty result, or an exception that leaves
            // isAutoLaunch at string.Empty, yields false.
            result.IsSuccess = (isAutoLaunch != "");

            return result;
        }
    }

    [ServiceMapper(Mapper = "OnDesktop")]
    public class OnDesktopService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult OnDesktop(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            // Delegates entirely to AppContext.Instance.OnDesktop and reports success without
            // checking its outcome.
            AppContext.Instance.OnDesktop();
            result.IsSuccess = true;
            return result;
        }
    }

    [ServiceMapper(Mapper = "onDouleDesktop")]
    public class OnDouleDesktopService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult OnDouleDesktop()
        {
            LogHelper.Info("最小化成功", "onDouleDesktop");
            ServiceResult result = new ServiceResult();
            // Creates the Windows Shell COM object by ProgID and calls its ToggleDesktop method
            // late-bound, which switches between showing the desktop and restoring windows; the
            // info log is written before the toggle runs.
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            object _shell = Activator.CreateInstance(shellType);
            shellType.InvokeMember("ToggleDesktop", System.Reflection.BindingFlags.InvokeMethod, null, _shell, null);
            result.IsSuccess = true;

            return result;
        }
    }

    [ServiceMapper(Mapper = "Finish")]
    public class FinishService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void Finish(dynamic obj)
        {
            // AI resources are released only when AiStatus is set, and before OnExit is called;
            // the release result is only logged.
            if (AppContext.Instance.AiStatus)
            {
                ServiceResult result = new AiDetectService().AiRelease(false);
                LogHelper.Info($"登录AI释放资源{result}", "AI释放资源");
            }
            AppContext.Instance.OnExit();
        }
    }

    [ServiceMapper(Mapper = "IntentTo")]
    public class IntentToService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult IntentTo(dynamic obj)
        {
            // Echoes the request string back under Key with IsSuccess true, doing nothing else
            // with it.
            string request = obj.request;
            return new ServiceResult() { IsSuccess = true, Data = new { Key = request } };
        }
    }

    /// <summary>
    /// /描述：打开本地浏览器
    /// </summary>
    [ServiceMapper(Mapper = "OpenLocalBrowser")]
    public class OpenLocalBrowserService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void OpenLocalBrowser(dynamic obj)
        {
            string request = obj.request;
            Uri uri;
            // Only absolute http or https URIs reach Process.Start, so file paths and other
            // schemes are not handed to the shell; anything else is ignored without a reply.
            if (Uri.TryCreate(request, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }
    }

    [ServiceMapper(Mapper = "DownLoadFile")]
    public class DownLoadFileService : ServiceSupplyLogic
    {
        /// <summary>
        /// Static, so one lock is shared by every instance: directory creation and downloads run
        /// one at a time across concurrent requests.
        /// </summary>
        private static readonly object Lock = new object();

        [ServiceMethodExecuter(CallTarget = CallbackTargetOptions.CallbackSecond)]
        public ServiceResult DownLoadFile(dynamic obj)
        {
            ServiceResult result = new ServiceResult();

            string request = obj.url;
            string fileName = obj.filename;
            WebClient myWebClient = new WebClient();
            string filepath = Application.StartupPath + "\\Downloads";
            try
            {
                Uri uri;
                // Rejects a filename with any directory part (Path.GetFileName must return it
                // unchanged, so "a.png" passes but "..\a.png" fails) and any URL that is not
                // absolute http or https, returning SysError before touching the disk.
                if (fileName != Path.GetFileName(fileName)
                    || !Uri.TryCreate(request, UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                    result.IsSuccess = false;
                    return result;
                }
                lock (Lock)
                {
                    if (!Directory.Exists(filepath))
                    {
                        Directory.CreateDirectory(filepath);
                    }
                    // DownloadFile blocks until the file is written and replaces any existing file
                    // of the same name.
                    myWebClient.DownloadFile(request, filepath + "/" + fileName);
                }
                // Key is the saved path with forward slashes, e.g. startup path C:\App and name
                // a.png give "C:/App/Downloads/a.png"; Data repeats the bare name.
                result.Data = new { Key = filepath.Replace("\\", "/") + "/" + fileName, Data = fileName };
            }
            catch (IOException ex)
            {
                // Both handlers do the same thing: mark SysError, set IsSuccess false and log the
                // URL with the exception message.
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.IsSuccess = false;
                LogHelper.Error("DownLoadFile err 图片:" + request + "   Message:" + ex.Message, ex);
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.IsSuccess = false;
                LogHelper.Error("DownLoadFile err 图片:" + request + "   Message:" + ex.Message, ex);
            }

            return result;
        }
    }

    /// <summary>
    /// 获得下载文件
    /// </summary>
    [ServiceMapper(Mapper = "GetDownloadFiles")]
    public class DownloadFilesGetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetDownloadFiles(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            // The dialog runs on its own thread because OpenFileDialog needs a single-threaded
            // apartment; the method returns success at once without waiting for the user's choice.
            var thread = new Thread(new ThreadStart(delegate
         {
             using (OpenFileDialog fileDialog = new OpenFileDialog())
             {
                 fileDialog.Multiselect = false;
                 fileDialog.Title = "请选择下载文件";
                 fileDialog.Filter = "所有文件(*.*)|*.*";
                 fileDialog.InitialDirectory = Application.StartupPath + "\\Downloads";
                 if (fileDialog.ShowDialog() == DialogResult.OK)
                 {
                     string filePath = fileDialog.FileName;
                     if ((!string.IsNullOrEmpty(filePath)) && File.Exists(filePath))
                     {
                         // The chosen file is opened with the program associated with its type.
                         Process.Start(filePath);
                     }
                 }
             }
         }));
            // The apartment state must be set before Start; TrySetApartmentState returns false
            // rather than throwing if it cannot be applied.
            thread.TrySetApartmentState(ApartmentState.STA);
            thread.Start();
            result.IsSuccess = true;

            return result;
        }
    }

    public class SDAvaliableSizeGetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetSDAvaliableSize(dynamic obj)
        {
            ServiceResult result = new ServiceResult();
            long sizem = 0;
            try
            {
                // Derives the drive root from the startup path, e.g. "D:\App\bin" gives "D" and
                // then "D:\", which is compared with each drive's Name ignoring case.
                string drv = Application.StartupPath.Split(':')[0];
                drv += ":\\";

                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    if (string.Equals(drive.Name, drv, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // TotalFreeSpace is in bytes and includes space outside the current user's
                        // quota; with no matching drive sizem stays 0.
                        sizem = drive.TotalFreeSpace;
                    }
                }

                result.IsSuccess = true;

            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.ErrorMessge = "系统异常";
                LogHelper.Error("GetSDSize err", ex);
            }
            // Data is set even after an exception, so a failure still reports Key 0.
            result.Data = new { Key = sizem };
            return result;
        }
    }

    public class LocalTimeCheckService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public void CheckLocalTime(dynamic obj)
        {
            string request = obj.request;
            ServiceResult result = new ServiceResult();
            try
            {
                // Parsing uses a fresh DateTimeFormatInfo whose ShortDatePattern is set to a full
                // date-and-time pattern before Convert.ToDateTime reads request; an unparsable
                // string throws and lands in the catch.
                System.Globalization.DateTimeFormatInfo zhCN = new System.Globalization.DateTimeFormatInfo();
                zhCN.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";
                bool ret = WinAPI.SetSysTime(Convert.ToDateTime(request, zhCN));
                // The boolean from WinAPI.SetSysTime becomes Key "1" on success, or "0" together
                // with a failure message.
                if (ret == true)
                {
                    result.Data = new { Key = "1" };
                }
                else
                {
                    result.Data = new { Key = "0" };
                    result.ErrorMessge = "设置失败";
                }
            }
            catch (Exception ex)
            {
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
                result.ErrorMessge = "系统异常";
                LogHelper.Error("CheckLocalTime err", ex);
            }
        }
    }

    public class IPAddressGetterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetIPAddress(dynamic obj)
        {
            // Returns the host's first IPv4 address under Key; First throws when none exists, and
            // IsSuccess stays at its default.
            return new ServiceResult()
            {
                Data = new { Key = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(r => r.AddressFamily == AddressFamily.InterNetwork).First().ToString() }
            };
        }
    }
}
