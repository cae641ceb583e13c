/*
 * Drives an ARGOX label printer through its native library. Print finds a USB printer, opens it by
 * its device path, sends fixed setup commands, then draws each template element as a barcode or
 * TrueType text and prints each content group as its own label. Calls must keep this order: the
 * USB buffer length, enumeration and device info come first, then opening the printer, then setup
 * and drawing. Once drawing starts, the port is closed in a finally block. BarcodeStyle is the
 * only instance state and is passed as the barcode type string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Device.PrintDll.Models;

namespace Device.PrintDll.LabelPrinter
{
    /// <summary>
    /// ARGOX型号的打印机
    /// </summary>
    public class ARGOX
    {
        /// <summary>
        /// Relative path of the native library that every DllImport below binds to; it is loaded at
        /// the first call into any of them.
        /// </summary>
        private const string dllName = "Library\\ARGOX\\Winpplb.dll";

        /// <summary>
        /// 模式
        /// </summary>
        public string BarcodeStyle { get; set; } = "1";

        [DllImport(dllName)]
        private static extern void B_ClosePrn();

        [DllImport(dllName)]
        private static extern int B_CreatePrn(int selection, string filename);

        [DllImport(dllName)]
        private static extern int B_Del_Pcx(string pcxname);

        [DllImport(dllName)]
        private static extern int B_WriteData(int IsImmediate, byte[] pbuf, int length);

        [DllImport(dllName)]
        private static extern int B_ReadData(byte[] pbuf, int length, int dwTimeoutms);

        [DllImport(dllName)]
        private static extern int B_Print_Out(int labset);

        [DllImport(dllName)]
        private static extern int B_Prn_Barcode(int x, int y, int ori, string type, int narrow, int width, int height, char human, string data);

        [DllImport(dllName)]
        private static extern int B_Prn_Text_TrueType_W(int x, int y, int FHeight, int FWidth, string FType, int Fspin, int FWeight, int FItalic, int FUnline, int FStrikeOut, string id_name, string data);

        [DllImport(dllName)]
        private static extern int B_Select_Option(int option);

        [DllImport(dllName)]
        private static extern int B_Set_Backfeed(char option);

        [DllImport(dllName)]
        private static extern int B_Set_Darkness(int darkness);

        [DllImport(dllName)]
        private static extern int B_Set_DebugDialog(int nEnable);

        [DllImport(dllName)]
        private static extern int B_Set_Direction(char direction);

        [DllImport(dllName)]
        private static extern int B_Set_Originpoint(int hor, int ver);

        [DllImport(dllName)]
        private static extern int B_GetUSBBufferLen();

        [DllImport(dllName)]
        private static extern int B_EnumUSB(byte[] buf);

        [DllImport(dllName)]
        private static extern int B_CreateUSBPort(int nPort);

        [DllImport(dllName)]
        private static extern int B_GetUSBDeviceInfo(int nPort, byte[] pDeviceName, out int pDeviceNameLen, byte[] pDevicePath, out int pDevicePathLen);

        public byte[] ConvertModel(object obj)
        {
            return null;
        }

        public bool Print(dynamic obj)
        {
            const string sznop1 = "nop_front\r\n";
            const string sznop2 = "nop_middle\r\n";
            int nStatus = 1;
            int nRec = 0;
            byte[] RecBuf = new byte[128];
            System.Text.Encoding ascii = Encoding.ASCII;

            // The reported USB buffer length plus one; a reported length of 0 gives 1, and Print
            // returns false without opening anything.
            int nbufferLen = B_GetUSBBufferLen() + 1;
            if (nbufferLen > 1)
            {
                byte[] DeviceName;
                byte[] DevicePath;
                // Both buffers hold 128 bytes; lenName and lenPath are overwritten with the
                // lengths the library reports.
                int lenName = 128;
                int lenPath = 128;
                DeviceName = new byte[lenName];
                DevicePath = new byte[lenPath];

                B_EnumUSB(new byte[nbufferLen]);
                // Queries port 1. lenPath then holds the returned path length, so only that many
                // bytes are decoded when opening the printer.
                B_GetUSBDeviceInfo(1, DeviceName, out lenName, DevicePath, out lenPath);
                // With type 1 the printer is opened by its device path; with type 2 it would open
                // USB port 1 and then exchange a status query.
                int type = 1;	//Enter what kind of type you wnat to print data.Please see Mini printer programming manual 1.5.31 or 1.5.32 sections
                if (1 == type)//Transform unicode type to filename type; Please see Mini printer programming manual 1.5.32 sections
                {
                    // A non-zero status from opening ends Print with false.
                    nStatus = B_CreatePrn(12, ascii.GetString(DevicePath, 0, lenPath));
                }
                else
                {
                    nStatus = B_CreateUSBPort(1);	//Please see Mini printer programming manual 1.5.31 sections;
                }

                if (nStatus != 0)
                {
                    return false;
                }

                if (2 == type)
                {
                    // Writes the 5-byte query immediately, then reads up to 4 bytes with a 1000 ms
                    // timeout; the read status replaces nStatus.
                    nRec = B_WriteData(1, ascii.GetBytes("^ee\r\n"), 5);	//First WriteData and then ReadData. Please see Mini printer programming manual 1.5.29 and 1.5.30 sections;
                    nStatus = B_ReadData(RecBuf, 4, 1000);
                }
            }
            else
            {
                return false;
            }

            // Checked again because the type-2 read can replace the status set by opening.
            if (nStatus != 0)
            {
                return false;
            }
            // Setup is sent once per call, before any label content, and the values go to the
            // library as given; B_Del_Pcx("*") is called with a wildcard pattern.
            B_Set_DebugDialog(1);
            B_Set_Originpoint(0, 0);
            B_Select_Option(2);
            B_Set_Backfeed('F');
            B_Set_Darkness(12);
            B_Set_Direction('B');
            B_Del_Pcx("*");

            // The string length equals the byte count only because both strings are pure ASCII;
            // the first write is queued (0) and the second is immediate (1).
            B_WriteData(0, ascii.GetBytes(sznop2), sznop2.Length);	//Note:Default is sznop.When you need to enter sznop or other char, please enter --> sznop + "\n";
            B_WriteData(1, ascii.GetBytes(sznop1), sznop1.Length);

            try
            {
            // obj is bound at run time, so it must expose ToObject<T>; a missing method throws,
            // and the finally block still closes the printer.
            LabelModel labelModel = obj.ToObject<LabelModel>();
            List<LabelTemplate> listContent = labelModel.content;

            // Counts elements across all groups, including barcodes and skipped ones, so each text
            // object gets a distinct name such as "text0", "text1".
            int i = 0;

            foreach (var content in listContent)
            {
                foreach (var lx in content.labelTemplate)
                {
                    if (lx.isBarCode == 1 && !string.IsNullOrEmpty(lx.text))
                    {
                        string[] size = lx.barcodesize.Split(',');
                        // Coordinates are scaled by 8 and angle/90 gives the rotation index. For
                        // example, X 10, Y 5 and angle 180 give 80, 40 and 2. The narrow width is
                        // the first comma field of barcodesize, the wide width is fixed at 3 and
                        // the human-readable flag is 'B'.
                        B_Prn_Barcode(Convert.ToInt32(lx.directionX) * 8, Convert.ToInt32(lx.directionY) * 8, Convert.ToInt32(lx.angle) / 90, this.BarcodeStyle, Convert.ToInt32(size[0]), 3, Convert.ToInt32(lx.height), 'B', lx.text);
                    }
                    else if (!string.IsNullOrEmpty(lx.text))
                    {
                        string[] size = lx.font.Split(',');
                        // font must have two comma fields. "2,3" gives height 40 and width 60, and
                        // the rotation is angle/90+1, so 0 gives 1 and 90 gives 2.
                        B_Prn_Text_TrueType_W(Convert.ToInt32(lx.directionX) * 8, Convert.ToInt32(lx.directionY) * 8, Convert.ToInt32(size[0]) * 20, Convert.ToInt32(size[1]) * 20, "宋体", Convert.ToInt32(lx.angle) / 90 + 1, 400, 0, 0, 0, "text" + i, lx.text);
                    }
                    i++;
                }
                // Prints everything drawn for this group as printTicketNums copies before the next
                // group starts.
                B_Print_Out(Convert.ToInt32(content.printTicketNums));	//print out label
            }

            }
            finally
            {
                // Runs on success and on any exception from parsing or drawing.
                B_ClosePrn();
            }
            return true;
        }
    }
}
