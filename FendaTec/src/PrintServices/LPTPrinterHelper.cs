using System.Text.RegularExpressions;

namespace FendaTec.PrintServices
{
    /// <summary>
    /// 并口打印机。端口名"LPTn"对应Linux的/dev/lp(n-1),其他名称按文件路径打开;读写同USB打印机的设备文件
    /// </summary>
    public static class LPTPrinterHelper
    {
        /// <summary>
        /// 打开端口用于写入,返回句柄,失败时返回-1
        /// </summary>
        public static int OpenPrinter(string port)
        {
            if (string.IsNullOrEmpty(port))
                return -1;
            Match match = Regex.Match(port, "^LPT(\\d+)$", RegexOptions.IgnoreCase);
            string path = match.Success ? "/dev/lp" + (int.Parse(match.Groups[1].Value) - 1) : port;
            return UsbHelper.GetHandle(path).ToInt32();
        }

        /// <summary>
        /// 写入全部字节
        /// </summary>
        public static void WriteToPrinter(int handle, byte[] content)
        {
            UsbHelper.Write2USB(new System.IntPtr(handle), content);
        }

        /// <summary>
        /// 关闭句柄;未打开的句柄(如-1)不做处理
        /// </summary>
        public static void ClosePrinter(int handle)
        {
            UsbHelper.CloseHandle(new System.IntPtr(handle));
        }
    }
}
