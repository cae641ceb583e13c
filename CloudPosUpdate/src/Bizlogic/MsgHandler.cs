/*
 * Declares the User32 calls and the COPYDATASTRUCT layout used to send window messages.
 * Communication inherits this class. Both SendMessage overloads share one entry point: one passes
 * a struct by reference, and the other passes a string as lParam.
 */
using System;
using System.Runtime.InteropServices;

namespace CloudPosUpdate.Bizlogic
{
    public class MsgHandler
    {
        public const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// Message number declared here; no code shown sends it.
        /// </summary>
        public const int WM_DATA_TRANSFER = 0x437;

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);


        [DllImport("User32.dll", EntryPoint = "IsWindow")]
        public static extern bool IsWindow(int hWnd);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg,
                                                IntPtr wParam,
                                                ref COPYDATASTRUCT lParam);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, string lParam);

       

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg,
                                                IntPtr wParam,
                                                ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Field order follows the Win32 COPYDATASTRUCT. The string field is marshalled as a
        /// pointer to a native ANSI copy, and cbData says how many bytes of it the receiver reads.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public Int32 cbData;
            public string lpData;
        }
    }
}
