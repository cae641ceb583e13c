using System;
using System.IO;
using System.Linq;
using System.Management;

namespace FendaTec.Utils
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public class Computer
    {
        public static Computer CreateComputer()
        {
            return new Computer();
        }

        private static DriveInfo ProgramDrive => new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));

        /// <summary>
        /// 程序所在磁盘的剩余空间(MB)
        /// </summary>
        public long GetHardDiskSpace()
        {
            return ProgramDrive.AvailableFreeSpace / 1024 / 1024;
        }

        /// <summary>
        /// 程序所在磁盘的大小(MB)
        /// </summary>
        public string GetDiskSize()
        {
            return (ProgramDrive.TotalSize / 1024 / 1024).ToString();
        }

        public string GetOS_Version()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 物理内存(MB)
        /// </summary>
        public string GetPhisicalMemory()
        {
            return (new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory / 1024 / 1024).ToString();
        }

        /// <summary>
        /// CPU编号(WMI)
        /// </summary>
        public string GetCpuID()
        {
            return Wmi("select ProcessorId from Win32_Processor", "ProcessorId");
        }

        /// <summary>
        /// 硬盘序列号(WMI)
        /// </summary>
        public string GetDiskNumber()
        {
            return Wmi("select SerialNumber from Win32_PhysicalMedia", "SerialNumber");
        }

        /// <summary>
        /// The first object's property, or "" where the runtime has no WMI (Mono throws NotImplementedException).
        /// </summary>
        private static string Wmi(string query, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                    return searcher.Get().Cast<ManagementObject>().Select(o => o[property]?.ToString().Trim()).FirstOrDefault() ?? "";
            }
            catch (NotImplementedException)
            {
                return "";
            }
        }
    }
}
