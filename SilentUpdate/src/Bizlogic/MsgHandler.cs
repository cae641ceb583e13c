/*
 * Declares the User32 calls and the data block used to pass text between windows.
 */
using System;
using System.Runtime.InteropServices;

//调用外部全局函数

namespace SilentUpdate.Bizlogic
{
    class MsgHandler
    {
        private const int WM_COPYDATA = 0x004A;
        private const int WM_DATA_TRANSFER = 0x0437;
        /// <summary>
        /// Field order matches the Win32 COPYDATASTRUCT layout, which the marshaler follows. lpData
        /// goes across as a pointer to the string, and cbData must give its byte count including
        /// the terminator.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public string lpData;
        }

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "IsWindow")]
        private static extern bool IsWindow(Int32 hWnd);

        /// <summary>
        /// This overload passes the struct by reference because WM_COPYDATA expects a pointer in
        /// lParam; Communication uses it.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref  COPYDATASTRUCT lParam);

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, String lParam);

        [DllImport("User32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref  COPYDATASTRUCT lParam);
    }
}
