using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FendaTec.PrintServices
{
    /// <summary>
    /// USB打印机(Linux usblp驱动,设备文件/dev/usb/lpN)。打印机以"VID_xxxx_PID_xxxx"标识,
    /// 即Windows硬件ID中的"&amp;"换成"_"后的写法
    /// </summary>
    public static class UsbHelper
    {
        /// <summary>
        /// usbmisc设备类目录;环境变量USBMISC_CLASS可指向别处(无USB打印机的机器上由运行环境提供)
        /// </summary>
        private static readonly string UsbPrinterClass = Environment.GetEnvironmentVariable("USBMISC_CLASS") ?? "/sys/class/usbmisc";

        private static readonly Dictionary<IntPtr, FileStream> _Handles = new Dictionary<IntPtr, FileStream>();

        /// <summary>
        /// 已连接的USB打印机标识,没有时为空列表
        /// </summary>
        public static List<string> FindUSBPrinter()
        {
            return GetPrinters().Select(i => i.Key).ToList();
        }

        /// <summary>
        /// devicename(不区分大小写)含有其标识的第一台USB打印机的设备文件,找不到时为null
        /// </summary>
        public static string FindPrinterDevicePath(string devicename)
        {
            if (string.IsNullOrEmpty(devicename))
                return null;
            string name = devicename.ToUpper();
            return GetPrinters().FirstOrDefault(i => name.Contains(i.Key)).Value;
        }

        /// <summary>
        /// 打开设备文件用于写入,失败时返回-1
        /// </summary>
        public static IntPtr GetHandle(string devicepath)
        {
            if (string.IsNullOrEmpty(devicepath))
                return new IntPtr(-1);
            try
            {
                var stream = new FileStream(devicepath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                IntPtr handle = stream.SafeFileHandle.DangerousGetHandle();
                lock (_Handles)
                {
                    _Handles[handle] = stream;
                }
                return handle;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new IntPtr(-1);
            }
        }

        /// <summary>
        /// 写入全部字节
        /// </summary>
        public static void Write2USB(IntPtr handle, byte[] content)
        {
            FileStream stream;
            lock (_Handles)
            {
                stream = _Handles[handle];
            }
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        /// <summary>
        /// 关闭句柄;未打开的句柄(如-1)不做处理
        /// </summary>
        public static void CloseHandle(IntPtr handle)
        {
            FileStream stream;
            lock (_Handles)
            {
                if (!_Handles.TryGetValue(handle, out stream))
                    return;
                _Handles.Remove(handle);
            }
            stream.Dispose();
        }

        /// <summary>
        /// 标识 → 设备文件。usbmisc下每个lpN的接口uevent中PRODUCT为"vid/pid/bcdDevice"(16进制)
        /// </summary>
        private static List<KeyValuePair<string, string>> GetPrinters()
        {
            var lst = new List<KeyValuePair<string, string>>();
            if (!Directory.Exists(UsbPrinterClass))
                return lst;
            foreach (var dir in Directory.GetDirectories(UsbPrinterClass, "lp*").OrderBy(i => i))
            {
                string uevent = Path.Combine(dir, "device", "uevent");
                if (!File.Exists(uevent))
                    continue;
                string product = File.ReadAllLines(uevent).FirstOrDefault(i => i.StartsWith("PRODUCT="));
                if (product == null)
                    continue;
                string[] ids = product.Substring("PRODUCT=".Length).Split('/');
                string key = string.Format("VID_{0:X4}_PID_{1:X4}", Convert.ToInt32(ids[0], 16), Convert.ToInt32(ids[1], 16));
                lst.Add(new KeyValuePair<string, string>(key, "/dev/usb/" + Path.GetFileName(dir)));
            }
            return lst;
        }
    }
}
