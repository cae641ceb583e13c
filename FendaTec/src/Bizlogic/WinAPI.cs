using System;
using System.Runtime.InteropServices;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// Windows系统时间
    /// </summary>
    public static class WinAPI
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        /// <summary>
        /// 设置本机时间
        /// </summary>
        public static bool SetSysTime(DateTime time)
        {
            var t = new SYSTEMTIME
            {
                wYear = (ushort)time.Year, wMonth = (ushort)time.Month, wDayOfWeek = (ushort)time.DayOfWeek, wDay = (ushort)time.Day,
                wHour = (ushort)time.Hour, wMinute = (ushort)time.Minute, wSecond = (ushort)time.Second, wMilliseconds = (ushort)time.Millisecond
            };
            return SetLocalTime(ref t);
        }
    }
}
