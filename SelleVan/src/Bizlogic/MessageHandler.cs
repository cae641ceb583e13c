/*
 * Declares the Win32 COPYDATASTRUCT layout, with lpData marshalled as an ANSI string, and a
 * parameterless callback delegate.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SelleVan.Bizlogic
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }

    public delegate void MessageHandler();
}
