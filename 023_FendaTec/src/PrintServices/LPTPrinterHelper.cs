using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace FendaTec.PrintServices
{
    /// <summary>
    /// 并口打印机。端口名"LPTn"对应Linux的/dev/lp(n-1),其他名称按文件路径打开
    /// </summary>
    public static class LPTPrinterHelper
    {
        private static readonly Dictionary<int, FileStream> _Handles = new Dictionary<int, FileStream>();

        /// <summary>
        /// 打开端口用于写入,返回句柄,失败时返回-1
        /// </summary>
        public static int OpenPrinter(string port)
        {
            if (string.IsNullOrEmpty(port))
                return -1;
            Match match = Regex.Match(port, "^LPT(\\d+)$", RegexOptions.IgnoreCase);
            string path = match.Success ? "/dev/lp" + (int.Parse(match.Groups[1].Value) - 1) : port;
            try
            {
                var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                int handle = stream.SafeFileHandle.DangerousGetHandle().ToInt32();
                lock (_Handles)
                {
                    _Handles[handle] = stream;
                }
                return handle;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return -1;
            }
        }

        /// <summary>
        /// 写入全部字节
        /// </summary>
        public static void WriteToPrinter(int handle, byte[] content)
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
        public static void ClosePrinter(int handle)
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
    }
}
