/*
 * Declares the native entry points of MBLSDRV.dll, loaded from the relative path Library\Weltedor,
 * and the structs they exchange. All of them use stdcall with ANSI marshalling. PMbsConnectEx
 * takes the four IPv4 octets and returns an IntPtr handle, which the other calls take until
 * PMbsDisConnectEx.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Device.ACS_TM_weltedorDll
{
    public class WeltedorUtils
    {
        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern IntPtr PMbsConnectEx(byte[] IPAddr);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsDisConnectEx(IntPtr SocketHandle);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsTransferPLUCluster(IntPtr SocketHandle, TPlu[] PPC);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsTransferHotkey(IntPtr SocketHandle, int[] HotkeyTable);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsClearPLUData(IntPtr SocketHandle);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsTransferSMessage(IntPtr SocketHandle, int LFCode, TPRMessage[] PSMessage);

        [DllImport("Library\\Weltedor\\MBLSDRV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PMbsTransferRMessage(IntPtr SocketHandle, int LFCode, TPRMessage[] PRMessage);

        /// <summary>
        /// With no padding the record is 128 bytes: 60 name bytes, 10 code bytes, eleven 4-byte
        /// integers, six single bytes and two more integers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)] //确保结构体是按1字节对齐
        public struct TPlu
        {
            /// <summary>
            /// ByValArray embeds the bytes inline. SyncCommodity allocates exactly 60 and 10 bytes
            /// and copies the encoded text into the front, leaving zeros after it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] Name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] Code;
            /// <summary>
            /// SyncCommodity sets these as plain integers: LFCode from plu, BarCode from the enum
            /// number, UnitPrice in cents and Deptment from the department text.
            /// </summary>
            public Int32 LFCode;
            public Int32 BarCode;
            public Int32 UnitPrice;
            public Int32 WeightUnit;
            public Int32 Deptment;
            public Int32 Tare;
            public Int32 ShlefTime;
            public Int32 PackageType;
            public Int32 PackageWeight;
            public Int32 Overprice;
            public Int32 Tolerance;
            public byte Message1;
            public byte Reserved;
            public byte Reserved1;
            public byte Message2;
            public byte Reserved2;
            public byte MultiLabel;
            public Int32 Rebate;
            public Int32 Account;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TPRMessage
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public byte[] PRMessage;
        };
    }
}
