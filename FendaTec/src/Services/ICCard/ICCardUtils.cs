/*
 * Declares P/Invoke entry points into the native mwrf32.dll, loaded from the relative path
 * Library\MingHua, for driving an RF card reader. Every function takes the device handle icdev
 * first and returns an Int16 status. SetLastError lets a caller read Marshal.GetLastWin32Error
 * right after a call.
 */
using System;
using System.Runtime.InteropServices;

namespace FendaTec.Services.ICCard
{
    public class ICCardUtils
    {
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_request(int icdev, int mode, out UInt16 tagtype);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_anticoll(int icdev, int bcnt, out UInt32 snr);

        /// <summary>
        /// rf_select takes the same UInt32 serial type that rf_anticoll writes to snr, so that
        /// value can be passed straight in.
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_select(int icdev, UInt32 snr, out byte size);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_authentication(int icdev, int mode, int secnr);

        /// <summary>
        /// databuff is marshalled as a pointer to its first element and the native side writes into
        /// it, so the caller must allocate the array large enough before the call.
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_read(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_write_hex(int icdev, int blocknr,
            [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_write(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        /// <summary>
        /// Each value-block function here carries a 32-bit unsigned amount for the given block
        /// number.
        /// </summary>
        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_initval(int icdev, int blocknr, UInt32 val);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_readval(int icdev, int blocknr, out UInt32 val);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_increment(int icdev, int blocknr, UInt32 val);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_decrement(int icdev, int blocknr, UInt32 val);

        [DllImport(@"Library\MingHua\mwrf32.dll", SetLastError = true)]
        public static extern Int16 rf_reset(int icdev, int msec);
    }
}
