/*
 * Collects a snapshot of the machine and the logged-in shop and returns it as anonymous result
 * data. The snapshot covers application version, OS, memory, disk, CPU, device id, IP values and a
 * hardware hash. Most values come from the Computer helper. The hash is GetMD5Hash applied to the
 * disk number, CPU id and MAC address joined together. As a side effect, Action caches the OS
 * major.minor version in EnvironmentCache. The private helpers query Win32 memory status, drive
 * sizes, DNS and WMI directly.
 */
using System;
using System.Management;
using System.Diagnostics;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Bizlogic;
using FendaTec.Utils;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Core;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// Carries the same field names as the data Action returns, except for mask.
    /// </summary>
    public class DeviceBaseInfo
    {
        public string project { get; set; }
        public string version { get; set; }
        public string os { get; set; }
        public string shopcode { get; set; }
        public string shopname { get; set; }
        public string tel { get; set; }
        public string memory { get; set; }
        public string disk { get; set; }
        public string cpu { get; set; }
        public string deviceid { get; set; }
        public string ip { get; set; }
        public string devicehash { get; set; }
        public string diskspace { get; set; }
        public string diskid { get; set; }
    }

    [ServiceMapper(Mapper = "GetBaseData")]
    public class GetBaseDataService
    {
        /// <summary>
        /// Eight sequential 32-bit fields mirror the Win32 MEMORYSTATUS layout that
        /// GlobalMemoryStatus fills, so the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MEMORY_INFO
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public uint dwTotalPhys;
            public uint dwAvailPhys;
            public uint dwTotalPageFile;
            public uint dwAvailPageFile;
            public uint dwTotalVirtual;
            public uint dwAvailVirtual;
        };

        [DllImport("kernel32")]
        public static extern void GlobalMemoryStatus(ref MEMORY_INFO meminfo);


        [ServiceMethodExecuter(IgnoreCallback = false)]
        public ServiceResult Action(dynamic obj)
        {

            var result = new ServiceResult();
            try
            {
                var osv = Environment.OSVersion.Version;
                // For example, OS version 10.0.x is cached as "10.0".
                EnvironmentCache.Instance.OSVer = osv.Major.ToString() + "." + osv.Minor.ToString();
                var computer = Utils.Computer.CreateComputer();
                // The file version is parsed into a Version and printed back, and this throws if
                // the version string is missing or malformed. Shopcode and shopname fall back to
                // "" when no user is logged in. A throw from any helper lands in the catch, so the
                // caller gets either the whole object or no data.
                result.Data = new
                {
                    project = "stable",
                    version = new Version(
                        FileVersionInfo
                        .GetVersionInfo(Assembly.GetEntryAssembly().Location)
                        .FileVersion).ToString(),
                    os = computer.GetOS_Version(),
                    shopcode = LoginUserManager.Instance.UserEntity?.shopcode ?? "",
                    shopname = LoginUserManager.Instance.UserEntity?.branchname ?? "",
                    tel = "",
                    memory = computer.GetPhisicalMemory(),
                    disk = computer.GetDiskSize(),
                    cpu = computer.GetCpuID(),
                    deviceid = GetDeviceId(),
                    ip = IPAddressUtils.GetExtenalIpAddress_0(),
                    mask = AppContext.Instance.Ip,
                    devicehash = GetMD5Hash(computer.GetDiskNumber() + computer.GetCpuID() + SystemInfo.GetMacAddress()),
                    diskspace = computer.GetDiskSize(),
                    diskid = computer.GetDiskNumber(),
                };
                result.IsSuccess = true;


            }
            catch (Exception ex)
            {
                LogHelper.Error("GetBaseData", ex);
                result.ErrorMessge = "系统异常！";
                result.IsSuccess = false;
            }
            return result;
        }



        /// <summary>
        /// Device id comes directly from RegHelper.GetKey2 with false.
        /// </summary>
        private string GetDeviceId()
        {

            return RegHelper.GetKey2(false);

        }

        /// <summary>
        /// Returns the first IPv4 address among the host's DNS entries. First throws
        /// InvalidOperationException when the host has none.
        /// </summary>
        private string GetIPAddress()
        {

            IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());

            IPAddress ipAddress = ipEntry.AddressList.Where(r => r.AddressFamily == AddressFamily.InterNetwork).First();

            return ipAddress.ToString();

        }

        /// <summary>
        /// 获取当前应用程序所在的硬盘的总大小
        /// </summary>
        /// <returns></returns>
        private long GetSDSize()
        {
            long result = 0;
            try
            {
                // The drive is taken from the text before the first colon, so "D:\Shop\App" gives
                // "D:\", the same form as DriveInfo.Name. A path with no colon, such as a UNC
                // path, matches no drive, and the result stays 0.
                var sd = Application.StartupPath.Split(new char[1] { ':' })[0];
                sd += ":\\";
                foreach (var drive in DriveInfo.GetDrives())
                {
                    if (string.Equals(drive.Name, sd, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result = drive.TotalSize;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller sees 0, the same as "drive not found".
                LogHelper.Error("GetSDSize err", ex);
            }
            return result;
        }

        /// <summary>
        /// 获取总内存
        /// </summary>
        /// <returns>以MB为单位的总内存</returns>
        private long GetTotalMemoryStatus()
        {
            MEMORY_INFO mem_info = new MEMORY_INFO();
            GlobalMemoryStatus(ref mem_info);
            // dwTotalPhys is in bytes, and two divisions by 1024 give whole megabytes, truncated.
            // For example, 3221225472 bytes becomes 3072.
            return Convert.ToInt64(mem_info.dwTotalPhys.ToString()) / 1024 / 1024;
        }
        /// <summary>
        /// 获取可用内存
        /// </summary>
        /// <returns>以MB为单位的可用内存</returns>
        private long GetAvaliableMemoryStatus()
        {
            MEMORY_INFO mem_info = new MEMORY_INFO();
            GlobalMemoryStatus(ref mem_info);
            // Uses the same byte-to-MB conversion as the total, applied to available physical
            // memory.
            return Convert.ToInt64(mem_info.dwAvailPhys.ToString()) / 1024 / 1024;
        }

        private string GetDeviceSerialId()
        {
            // Only the first physical medium WMI returns is read. The result is null when WMI
            // returns none.
            var moSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            String hardDriveSerial = null;
            foreach (var wmi_HD in moSearcher.Get())
            {
                hardDriveSerial = ((ManagementObject)wmi_HD)["SerialNumber"].ToString().Trim();
                break;
            }
            return hardDriveSerial;
        }

        /// <summary>  
        /// 计算字符串的MD5值  
        /// </summary>  
        /// <param name="s"></param>  
        /// <returns></returns>  
        public static string GetMD5Hash(string s)
        {
            // Hashes the bytes of s in Encoding.Default, so the same text can hash differently
            // under another code page. The 16-byte digest is written as 32 lowercase hex
            // characters using "x2". Any failure, such as a null s, is logged and returns "".
            try
            {
                byte[] paramArrayOfByte = Encoding.Default.GetBytes(s);
                MD5CryptoServiceProvider localMD5CryptoServiceProvider = new MD5CryptoServiceProvider();
                byte[] arrayOfByte = localMD5CryptoServiceProvider.ComputeHash(paramArrayOfByte);
                var localStringBuilder = new StringBuilder();
                for (int i = 0; i < arrayOfByte.Length; i++)
                {
                    localStringBuilder.Append(arrayOfByte[i].ToString("x2"));
                }
                return localStringBuilder.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetMD5HashFromFile() fail,error:" + ex.Message);
                return "";
            }
        }
    }
}
