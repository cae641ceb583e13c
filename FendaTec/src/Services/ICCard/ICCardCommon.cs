using System;
using System.Runtime.InteropServices;

namespace FendaTec.Services.ICCard
{
    /// <summary>
    /// 读写器的打开、关闭、状态与十六进制转换(同一原生库 Library\MingHua\mwrf32.dll)
    /// </summary>
    public class ICCardCommon
    {
        /// <summary>
        /// 读库版本到 buff
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 lib_ver([MarshalAs(UnmanagedType.LPArray)] byte[] buff);

        /// <summary>
        /// 打开串口(port 0 为 COM1),返回设备号,不大于 0 为失败
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern int rf_init(Int16 port, int baud);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_exit(int icdev);

        /// <summary>
        /// 读硬件版本到 state
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_get_status(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] state);

        /// <summary>
        /// 蜂鸣 msec 毫秒
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_beep(int icdev, int msec);

        /// <summary>
        /// 把扇区密码载入读写器
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_load_key(int icdev, int mode, char secnr, [MarshalAs(UnmanagedType.LPArray)] byte[] keybuff);

        /// <summary>
        /// 十六进制文本(len 个字符)转字节
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 a_hex([MarshalAs(UnmanagedType.LPArray)] byte[] asc, [MarshalAs(UnmanagedType.LPArray)] byte[] hex, int len);

        /// <summary>
        /// 字节转十六进制文本(len 个字符)
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 hex_a([MarshalAs(UnmanagedType.LPArray)] byte[] hex, [MarshalAs(UnmanagedType.LPArray)] byte[] asc, int len);
    }
}
