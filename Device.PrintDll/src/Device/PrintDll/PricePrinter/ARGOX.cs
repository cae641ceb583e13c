/*
 * Prints a label model on a USB-attached printer through a native vendor library. Print finds the
 * first USB device's path and opens it. It sets darkness, direction and origin and writes two
 * fixed lines. It then converts each template's entries into barcode or TrueType text calls and
 * prints each template with its copy count. Opening must succeed before any drawing call, and the
 * printer handle is closed in a finally block once opened. All coordinates and font sizes are
 * scaled from the model's string fields.
 */
using Device.PrintDll.Models;
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace Device.PrintDll.PricePrinter
{
    public class ARGOX
    {
        /// <summary>
        /// Passed unchanged as the barcode type argument of every barcode drawn by Print.
        /// </summary>
        public string BarcodeStyle { get; set; } = "1";
        #region 依赖库方法
        private const string dllName = @"Library\ARGOX\Winpplb.dll";

        private const string sznop1 = "nop_front\r\n";
        private const string sznop2 = "nop_middle\r\n";

        /// <summary>
        /// Every import below binds to the same native library and marshals strings as ANSI.
        /// </summary>
        [DllImport("Library\\ARGOX\\Winpplb.dll", CharSet = CharSet.Ansi)]
        static extern void B_ClosePrn();

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_CreatePrn(int selection, string filename);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Del_Pcx(string pcxname);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_WriteData(int IsImmediate, byte[] pbuf, int length);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_ReadData(byte[] pbuf, int length, int dwTimeoutms);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Print_Out(int labset);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Prn_Barcode(int x, int y, int ori, string type, int narrow, int width ,int height, char human, string data);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Prn_Text_TrueType_W(int x, int y, int FHeight, int FWidth, string FType, int Fspin, int FWeight, int FItalic, int FUnline, int FStrikeOut, string id_name, string data);


        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Select_Option(int option);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Set_Backfeed(char option);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Set_Darkness(int darkness);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Set_DebugDialog(int nEnable);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Set_Direction(char direction);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_Set_Originpoint(int hor, int ver);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_GetUSBBufferLen();

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_EnumUSB(byte[] buf);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_CreateUSBPort(int nPort);

        [DllImport(dllName, CharSet = CharSet.Ansi)]
        static extern int B_GetUSBDeviceInfo(int nPort, byte[] pDeviceName, out int pDeviceNameLen, byte[] pDevicePath, out int pDevicePathLen);
        #endregion

        public byte[] ConvertModel(object obj)
        {
            return null;
        }
        /// <summary>
        /// Returns false when no USB buffer is reported or the port cannot be opened, and true
        /// after all templates are sent. Parsing errors in the model surface as exceptions after
        /// the port is closed.
        /// </summary>
        public bool Print(object obj)
        {
            int stat = 1, Printing_Port;
            byte[] readheadbuf = new byte[128];
            Encoding aNSIEncoding = Encoding.ASCII;

            // The extra 1 makes a zero reported length give 1, so the branch runs only when the
            // library reports a positive length.
            int usbBufferLen = B_GetUSBBufferLen() + 1;
            if (usbBufferLen > 1)
            {
                byte[] bytesName, bytesPath;
                int intLenght = 128; int intPathLen = 128;
                bytesName = new byte[intLenght];
                bytesPath = new byte[intPathLen];

                B_EnumUSB(new byte[usbBufferLen]);
                // Reads the name and path of device 1; the out lengths replace the 128-byte
                // defaults and set how many path bytes are decoded below.
                B_GetUSBDeviceInfo(1, bytesName, out intLenght, bytesPath, out intPathLen);

                Printing_Port = 1;
                if (1 == Printing_Port)
                {
                    stat = B_CreatePrn(12, aNSIEncoding.GetString(bytesPath, 0, intPathLen));
                }
                else
                {
                    stat = B_CreateUSBPort(1);
                }

                // A nonzero status from opening means failure, and nothing has been opened that
                // needs closing.
                if (stat != 0)
                {
                    return false;
                }

                if (2 == Printing_Port)
                {
                    B_WriteData(1, aNSIEncoding.GetBytes("^ee\r\n"), 5);
                    stat = B_ReadData(readheadbuf, 4, 1000);
                }
            }


            // stat starts at 1, so skipping the USB branch ends here with false.
            if (stat != 0)
            {
                return false;
            }

            // Closing sits in finally so the opened port is released even if model conversion or a
            // number parse throws midway.
            try
            {
            B_Set_DebugDialog(1);
            B_Set_Originpoint(0, 0);
            B_Select_Option(2);
            B_Set_Backfeed('F');
            B_Set_Darkness(12);
            B_Set_Direction('B');
            B_Del_Pcx("*");

            // Each length is the character count, which equals the byte count because both strings
            // are plain ASCII.
            B_WriteData(0, aNSIEncoding.GetBytes(sznop2), sznop2.Length);
            B_WriteData(1, aNSIEncoding.GetBytes(sznop1), sznop1.Length);

            // obj is bound at runtime; it must offer a generic ToObject method, or a runtime
            // binder exception is thrown.
            LabelModel model = ((dynamic)obj).ToObject<LabelModel>();
            var content = model.content;

            // Counts every entry of every template, blanks and barcodes included, so each text
            // call gets a distinct id such as "text0", "text3".
            int entryIndex = 0;
            foreach (var item in content)
            {
                foreach (var entity in item.labelTemplate)
                {
                    // Entries with empty text are skipped entirely here.
                    if (entity.isBarCode == 1 && !string.IsNullOrEmpty(entity.text))
                    {
                        string[] barcodesizes = entity.barcodesize.Split(',');
                        // Coordinates are multiplied by 8 and the angle divided by 90; directionX
                        // "5", directionY "10", angle "90" give x 40, y 80, orientation 1. Only
                        // the first part of barcodesize is used.
                        _ = B_Prn_Barcode(
                        Convert.ToInt32(entity.directionX) * 8,
                        Convert.ToInt32(entity.directionY) * 8,
                        Convert.ToInt32(entity.angle) / 90,
                        BarcodeStyle,
                        Convert.ToInt32(barcodesizes[0]), 3, Convert.ToInt32(entity.height),
                        'B', entity.text);
                    }
                    else if (!string.IsNullOrEmpty(entity.text))
                    {
                        var fonts = entity.font.Split(',');
                        // Font "2,3" gives height 40 and width 60; angle "0" gives spin 1 and
                        // "180" gives 3. A single-part font makes fonts[1] throw.
                        _ = B_Prn_Text_TrueType_W(
                                       Convert.ToInt32(entity.directionX) * 8,
                                       Convert.ToInt32(entity.directionY) * 8,
                                       Convert.ToInt32(fonts[0]) * 20,
                                       Convert.ToInt32(fonts[1]) * 20,
                                       "宋体",
                                       Convert.ToInt32(entity.angle) / 90 + 1,
                                       400, 0, 0, 0,
                                       "text" + entryIndex.ToString(), entity.text
                               );
                    }
                    entryIndex++;
                }
                // Prints the entries drawn so far, printTicketNums times, once per template.
                B_Print_Out(Convert.ToInt32(item.printTicketNums));
            }
            }
            finally
            {
                B_ClosePrn();
            }
            return true;
        }

    }
}
