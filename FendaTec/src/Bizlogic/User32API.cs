using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace FendaTec.Bizlogic
{
    /// <summary>
    /// 窗口和屏幕
    /// </summary>
    public static class User32API
    {
        /// <summary>
        /// 主屏幕区域
        /// </summary>
        public static Rectangle DESKTOP => Screen.PrimaryScreen.Bounds;

        /// <summary>
        /// 当前进程的主窗口句柄
        /// </summary>
        public static IntPtr GetCurrentHandle(string title)
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
