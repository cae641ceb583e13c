using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace FendaTec.Core
{
    /// <summary>
    /// 硬件标识
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 第一块在用网卡的MAC地址
        /// </summary>
        public static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// 主板序列号(WMI); "" where the runtime has no WMI (Mono throws NotImplementedException)
        /// </summary>
        public static string GetMotherBoardID()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select SerialNumber from Win32_BaseBoard"))
                    return searcher.Get().Cast<ManagementObject>().Select(o => o["SerialNumber"]?.ToString()).FirstOrDefault() ?? "";
            }
            catch (System.NotImplementedException)
            {
                return "";
            }
        }
    }
}
