/*
 * Prints labels on a USB label printer by building text command strings and writing them through
 * UsbPrinterHelper to the handle in intPtr. The main method reads a JSON list of labels, builds
 * size, gap, direction and clear commands, then one text or barcode command per item, then print
 * and sound commands, and sends each command followed by a line feed. Raw byte arrays can also be
 * written directly, and a fixed test label checks the connection.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class UsbBJQPrinter : BQPrinter
    {
        
        public IntPtr intPtr;

        public override void Openbox(DeviceInstance cashbox, Action<object> webCallback)
        {
        }

        /// <summary>
        /// Width and height are inserted as given, in millimetres; "40" and "30" give "SIZE 40
        /// mm,30 mm".
        /// </summary>
        public override void PrintTxt(String json,string width,string height)
        {
            try
            {
                // Each inner list is one label; a "null" JSON string gives a null list, and the
                // exception from reading its Count is swallowed below, so nothing is printed.
                List<List<TemplatePropertyEntity>> printJsonList= JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);
                for (int n = 0; n < printJsonList.Count; n++)
                {
                    var array = new byte[] { 0x0a };
                    List<String> printerCMD = new List<string>();
                    printerCMD.Add("SIZE "+width+" mm,"+height+" mm");
                    printerCMD.Add("BLINE 32 mm,0 mm");
                    printerCMD.Add("DIRECTION 1");
                    printerCMD.Add("REFERENCE 0,0");
                    printerCMD.Add("SET TEAR ON");
                    printerCMD.Add("CLS");
                    // Items with empty text are skipped; a non-numeric directionX, directionY or
                    // height throws and ends the whole job.
                    foreach (var item in printJsonList[n])
                    {
                       
                        //TSPL指令集参照： http://aweb.tscprinter.com/web/down/TSPL%20programming%20Language-V2.0.pdf
                        if (!String.IsNullOrEmpty(item.text))
                        {
                            if (item.isBarCode== 1)
                            {
                                // Only the part of the text before the first comma is encoded;
                                // "12345,extra" prints the barcode 12345.
                                String[] text = item.text.Split(',');
                                if (string.IsNullOrEmpty(item.barcodesize))
                                {
                                    // Writes the "2,2" default back into the item itself, so the
                                    // deserialized object keeps it afterwards.
                                    item.barcodesize = "2,2";
                                }
                                //x坐标，参照1mm=8点计算
                                printerCMD.Add("BARCODE " + (int.Parse(item.directionX) * 8) + "," + (int.Parse(item.directionY) * 8) + ",\"128\"," + int.Parse(item.height) + ",1," + item.angle + "," + item.barcodesize + ",\"" + text[0] + "\"");
                            }
                            else
                            {
                                // For example, directionX "5", directionY "2" gives dot position
                                // 40,16.
                                printerCMD.Add("TEXT " + (int.Parse(item.directionX) * 8) + "," + (int.Parse(item.directionY) * 8) + ",\"TSS24.BF2\"," + item.angle + "," + item.font + ",\"" + item.text + "\"");//打印的区域描述指令
                            }
                        }
                    }
                    // printnumber is inserted without a check, so its string value becomes the
                    // copy count of every label in this job.
                    printerCMD.Add("PRINT " + deviceInstance.printnumber);
                    printerCMD.Add("SOUND 2,100");
                    // All commands for a label are built before any are sent, so an error in label
                    // n stops the job before label n is sent, while earlier labels have already
                    // printed.
                    foreach (string cmd in printerCMD)
                    {
                        if (!string.IsNullOrEmpty(cmd))
                        {
                            var asciiName = Encoding.Default.GetBytes(cmd);
                            UsbPrinterHelper.Write2USB(intPtr,asciiName);
                            UsbPrinterHelper.Write2USB(intPtr,array);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                
                return ;
            }
            return;
        }

        public override void PrintTxt(string txt, string width, string height, string labelinterval, string labelrow, string number, string rate)
        {
            
        }

        public override bool PrintTxt(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The cast throws InvalidCastException if obj is not a byte array; a null obj returns
            // false first.
            var array=(byte[])obj;
            return UsbPrinterHelper.Write2USB(intPtr,array);
        }

        /// <summary>
        /// Sends a fixed 40 mm by 30 mm test label to the handle passed in and ignores the results
        /// of the writes.
        /// </summary>
        internal void printUSBTest(DeviceInstance device,IntPtr intPtr)
        {
            var array = new byte[] { 0x0a };
            List<String> prt = new List<string>();
            prt.Add("SIZE 40 mm,30 mm");
            prt.Add("DIRECTION 1");
            prt.Add("REFERENCE 0,0");
            prt.Add("SET TEAR ON");
            prt.Add("CLS");
            prt.Add("TEXT 140,100,\"TSS24.BF2\",0,1,1,\"标签打印测试\"");
            prt.Add(" PRINT 1");
            prt.Add("SOUND 2,100");
            foreach (string cmd in prt)
            {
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
