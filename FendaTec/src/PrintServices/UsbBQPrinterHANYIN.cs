/*
 * Wraps a raw USB handle for a label printer. PrintTxt(object) forwards a byte[] buffer to
 * UsbPrinterHelper.Write2USB and returns false for null. printUSBTest sends a fixed one-copy 60 mm
 * by 40 mm test job.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Bean;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using System.Speech.Synthesis;
using System.Data.SQLite;
using System.Data;
using FendaTec.Config;

namespace FendaTec.PrintServices
{
    class UsbBQPrinterHANYIN : BQPrinter
    {
        public IntPtr intPtr;

      

        public override bool PrintTxt(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            byte[] buffer = (byte[])obj;

            return UsbPrinterHelper.Write2USB((IntPtr)intPtr, buffer);
        }


        /// <summary>
        /// This writes to the intPtr parameter, which hides the field, so it can run on a handle
        /// that has just been opened.
        /// </summary>
        internal void printUSBTest(DeviceInstance device, IntPtr intPtr)
        {
            // Each command is followed by a carriage return and a line feed, sent as a separate
            // write.
            byte[] nextLineByteArray = new byte[] { 0x0D , 0x0a };
            List<string> printList = new List<string>();
            printList.Add("SIZE 60 mm,40 mm");//标签尺寸(宽 高)
            printList.Add("DIRECTION 0");//标签打印的方向对参考点进行旋转
            printList.Add("REFERENCE 0,0");//设置字符符合坐标的参考点
            printList.Add("SET TEAR ON");//就是在标签打印之后留出撕纸的空间而直接走纸,当设置为ON的时候会标签打印之后跳到标签头而不是完整走一张纸
            printList.Add("CLS");
            printList.Add("TEXT 10,100,\"9\",0,40,40,\"标签打印测试\"");
            printList.Add("PRINT 1");
            printList.Add("SOUND 2,100");
            foreach (var printStr in printList)
            {
                if (!string.IsNullOrEmpty(printStr))
                {
                    byte[] textBytes = System.Text.Encoding.Default.GetBytes(printStr);

                    UsbPrinterHelper.Write2USB((IntPtr)intPtr, textBytes);
                    UsbPrinterHelper.Write2USB((IntPtr)intPtr, nextLineByteArray);
                }
            }

        }
    }
}
