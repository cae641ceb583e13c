using System;
using System.Runtime.InteropServices;

namespace CloudPosUpdate.Utils
{
    class UserAPIUtils
    {
        private const Int32 AW_VER_NEGATIVE = 0x00000008;
        private const Int32 AW_ACTIVE = 0x00020000;
        private const Int32 AW_SLIDE = 0x00040000;
        [DllImport("user32")]
        private static extern bool AnimateWindow(IntPtr hwnd, Int32 dwTime, Int32 dwFlags);

        public static bool AnimateWindows(IntPtr hwnd, Int32 dwTime)
        {
            return AnimateWindow(hwnd, dwTime, AW_ACTIVE | AW_SLIDE | AW_VER_NEGATIVE);
        }
    }
}
