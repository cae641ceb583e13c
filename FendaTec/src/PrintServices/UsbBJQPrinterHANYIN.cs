/*
 * Writes label data to a USB printer through UsbPrinterHelper, using the handle stored in intPtr,
 * which a caller must set before any write. Raw byte arrays pass straight through, and a fixed
 * test label is sent as a list of text commands.
 */
using log4net;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class UsbBJQPrinterHANYIN : BQPrinter
    {
        /// <summary>
        /// Must hold an open device handle before PrintTxt or a test print runs; nothing in this
        /// class sets it.
        /// </summary>
        public IntPtr intPtr;
        public override void Openbox(DeviceInstance cashbox, Action<object> webCallback)
        {
        }

        public override bool PrintTxt(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The cast throws InvalidCastException if obj is not a byte array; a null obj returns
            // false before the cast.
            var array = (byte[])obj;
            return UsbPrinterHelper.Write2USB(intPtr, array);
        }



        public override void PrintTxt(string txt, string width, string height)
        {
           
        }

        public override void PrintTxt(string txt, string width, string height, string labelinterval, string labelrow, string number, string rate)
        {
            
        }

        internal void printUSBTest(DeviceInstance device, IntPtr intPtr)
        {
            // Each command is followed by a carriage return and line feed, 0x0d 0x0a, so each
            // string reaches the printer as its own line.
            var array = new byte[] { 0x0d, 0x0a};
            List<String> prt = new List<string>();
            prt.Add("SIZE 60 mm,40 mm");
            prt.Add("DIRECTION 1");
            prt.Add("REFERENCE 0,0");
            prt.Add("SET TEAR ON");
            prt.Add("CLS");
            prt.Add("TEXT 10,100,\"9\",0,40,40,\"标价签打印测试\"");
            prt.Add("PRINT 1");
            prt.Add("SOUND 2,100");
            foreach (string cmd in prt)
            {
                // Each command is sent as two separate writes, text then line end, and the write
                // results are not checked.
                if (!string.IsNullOrEmpty(cmd))
                {
                    var asciiName = Encoding.Default.GetBytes(cmd);
                    UsbPrinterHelper.Write2USB(intPtr, asciiName);
                    UsbPrinterHelper.Write2USB(intPtr, array);
                }
            }
        }
    }
}
