/*
 * Turns label templates into printer command lines and writes them to a raw USB handle. The two
 * text overloads build one list of command lines per job: a page SIZE worked out from the label
 * width, the labels across and the spacing; fixed setup lines; one TEXT or BARCODE per field per
 * label across; and then PRINT and SOUND. Each line is encoded with Encoding.Default and sent
 * through UsbPrinterHelper.Write2USB, followed by a separate line-feed write. PrintTxt(object)
 * forwards a ready-made byte buffer, and printUSBTest sends a fixed test job. The intPtr field
 * must be set before any PrintTxt call, because all three overloads write to it.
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
    class UsbBQPrinter : BQPrinter
    {
        /// <summary>
        /// This field holds the handle that the setter classes assign after a successful open.
        /// Every PrintTxt overload writes to it.
        /// </summary>
        public IntPtr intPtr;

        /// <summary>
        /// Each inner list in the JSON is one job: setup lines, then one TEXT or BARCODE per
        /// non-empty field per label across, then PRINT. A value that fails int.Parse throws into
        /// the catch below, which logs it and ends the call. Jobs already written stay printed.
        /// </summary>
        public override void PrintTxt(string json, string width, string height)
        {
            try
            {
                List<List<TemplatePropertyEntity>> templateFieldstring = JsonConvert.DeserializeObject<List<List<TemplatePropertyEntity>>>(json);

                foreach (List<TemplatePropertyEntity> list in templateFieldstring)
                {

                    string start_way = "GAP 2 mm,0 mm";
                    byte[] nextLineByteArray = new byte[] { 0x0a };
                    List<string> printList = new List<string>();

                    // labelrow comes from the device record and sets how many copies of each field
                    // are placed side by side. A non-numeric value throws, and the catch then ends
                    // the whole call.
                    int labelrow = int.Parse(deviceInstance.labelrow);

                    // A null or empty spacing is replaced with "0" and written back to
                    // deviceInstance, so every later call sees "0" as well.
                    if (string.IsNullOrEmpty(deviceInstance.spacing) || "".Equals(deviceInstance.spacing))
                    {
                        deviceInstance.spacing = "0";
                    }
                    int spacing= int.Parse(deviceInstance.spacing);

                    // The page width in mm is labelrow labels plus the gaps between them. For
                    // example, labelrow 2, width "40" and spacing 2 give 2*40 + 1*2 = 82, which is
                    // sent as "SIZE 82 mm,30 mm" when height is "30".
                    string size = (labelrow * int.Parse(width) + (labelrow - 1) * spacing).ToString() ?? "";

                    printList.Add("SIZE " + size + " mm," + height + " mm");
                    printList.Add(start_way);
                    printList.Add("DIRECTION 0");
                    printList.Add("REFERENCE 0,0");
                    printList.Add("SET TEAR ON");
                    printList.Add("CLS");

                    foreach (TemplatePropertyEntity templatePropertyEntity in list)
                    {
                         // A field with null or empty text produces no command at all.
                         if (!string.IsNullOrEmpty(templatePropertyEntity.text))
                        {
                            if (templatePropertyEntity.isBarCode == 1)
                            {

                                // Only the part of the text before the first comma is encoded. For
                                // example, "A123,B456" prints the barcode "A123".
                                string[] barcodes = templatePropertyEntity.text.Split(',');

                                if (string.IsNullOrEmpty(templatePropertyEntity.barcodesize))
                                {
                                    // The default is written back into the entity, so it stays set
                                    // after this call.
                                    templatePropertyEntity.barcodesize = "2,2";
                                }

                                for (int i = 0; i < labelrow; i++)
                                {
                                    // The X value is the field offset plus i label pitches,
                                    // multiplied by 8. For example, directionX "5", width 40,
                                    // spacing 2 and i 1 give (5 + 42) * 8 = 376. Y is directionY
                                    // multiplied by 8, while the barcode height is sent without
                                    // scaling.
                                    printList.Add("BARCODE " + ((int.Parse(templatePropertyEntity.directionX) + i * (int.Parse(width) + spacing)) * 8).ToString()
        + "," + (int.Parse(templatePropertyEntity.directionY) * 8).ToString()
        + ",\"128\"," + (int.Parse(templatePropertyEntity.height)).ToString() + ",1,"
        + templatePropertyEntity.angle + "," + templatePropertyEntity.barcodesize + ",\"" + barcodes[0] + "\"");
                                }
                                
                            }
                            else
                            {
                                for (int i = 0; i < labelrow; i++)
                                {
                                    // X and Y are placed the same way as in the barcode branch.
                                    // The angle and font values are inserted as given, and the
                                    // text goes inside double quotes.
                                    printList.Add("TEXT " + ((int.Parse(templatePropertyEntity.directionX) + i * (int.Parse(width) + spacing)) * 8).ToString()
                                       + "," + (int.Parse(templatePropertyEntity.directionY) * 8).ToString()
                                       + ",\"TSS24.BF2\"," + templatePropertyEntity.angle + "," + templatePropertyEntity.font + ",\"" + templatePropertyEntity.text + "\"");
                                }
 

                            }

                        }

                    }



                    // The copy count comes from deviceInstance.printnumber, not from any argument.
                    printList.Add(" PRINT " + deviceInstance.printnumber);
                    printList.Add("SOUND 2,100");
                    foreach (var printStr in printList)
                    {
                        // Every line added above is non-empty, so every one is sent. Each command
                        // is one write, followed by a separate one-byte line-feed write.
                        if (!string.IsNullOrEmpty(printStr))
                        {
                             // Encoding.Default decides how non-ASCII field text becomes bytes, so
                             // the printer receives whatever that encoding produces.
                             byte[] textBytes = System.Text.Encoding.Default.GetBytes(printStr);

                            UsbPrinterHelper.Write2USB((IntPtr)intPtr, textBytes);
                            UsbPrinterHelper.Write2USB((IntPtr)intPtr, nextLineByteArray);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                logger.Error("UsbBQPrinter PrintTxt err", ex);
            }

        
        }

        /// <summary>
        /// Here the JSON is a list of templates. Each template's labelTemplate is sent as separate
        /// jobs, number * printTicketNums times. labelrow, width and height come from the arguments
        /// rather than from the device record, although spacing and printnumber still come from
        /// deviceInstance.
        /// </summary>
        public override void PrintTxt(string txt, string width, string height, string labelinterval, string labelrow, string number, string rate)
        {

            try
            {
                List<TemplateEntity> templateEntities = JsonConvert.DeserializeObject<List<TemplateEntity>>(txt);

                


                foreach (TemplateEntity templateEntity in templateEntities)
                {
                    // Round-tripping through JSON converts labelTemplate, whatever shape it was
                    // deserialized into, into TemplatePropertyEntity objects.
                    List<TemplatePropertyEntity> templatePropertyEntities = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(templateEntity.labelTemplate));

                    // Example: number "2" and printTicketNums "3" send 6 complete jobs. Each job
                    // ends with PRINT and the device's printnumber, so the printer's own copy
                    // count multiplies on top of that.
                    for (int i = 0; i < int.Parse(number) * int.Parse(templateEntity.printTicketNums); i++)
                    {
                        string start_way = "GAP 2 mm,0 mm";
                        byte[] nextLineByteArray = new byte[] { 0x0a };
                        List<string> printList = new List<string>();

                        if (string.IsNullOrEmpty(deviceInstance.spacing) || "".Equals(deviceInstance.spacing))
                        {
                            deviceInstance.spacing = "0";
                        }
                        int spacing = int.Parse(deviceInstance.spacing);
                        // This uses the same width formula as the first overload, with labelrow
                        // parsed from the argument each time it is used.
                        string size = (int.Parse(labelrow) * int.Parse(width) + (int.Parse(labelrow) - 1) * spacing).ToString() ?? "";

                        printList.Add("SIZE " + size + " mm," + height + " mm");
                        printList.Add(start_way);
                        printList.Add("DIRECTION 0");
                        printList.Add("REFERENCE 0,0");
                        printList.Add("SET TEAR ON");
                        printList.Add("CLS");

                        foreach (TemplatePropertyEntity templatePropertyEntity in templatePropertyEntities)
                        {
                            if (!string.IsNullOrEmpty(templatePropertyEntity.text))
                            {
                                if (templatePropertyEntity.isBarCode == 1)
                                {

                                    string[] barcodes = templatePropertyEntity.text.Split(',');
                                    if (string.IsNullOrEmpty(templatePropertyEntity.barcodesize))
                                    {
                                        templatePropertyEntity.barcodesize = "2,2";
                                    }

                                    // labelrow is parsed again on every loop test. A value that is
                                    // not a number throws before any of this job is written.
                                    for (int m = 0; m < int.Parse(labelrow); m++)
                                    {
                                        printList.Add("BARCODE " + ((int.Parse(templatePropertyEntity.directionX) + m * (int.Parse(width) + spacing)) * 8).ToString()
                                        + "," + (int.Parse(templatePropertyEntity.directionY) * 8).ToString()
                                        + ",\"128\"," + (int.Parse(templatePropertyEntity.height)).ToString() + ",1,"
                                        + templatePropertyEntity.angle + "," + templatePropertyEntity.barcodesize + ",\"" + barcodes[0] + "\"");
                                    }
                                    

                                }
                                else
                                {
                                    for (int m = 0; m < int.Parse(labelrow); m++)
                                    {
                                        printList.Add("TEXT " + ((int.Parse(templatePropertyEntity.directionX) + m * (int.Parse(width) + spacing)) * 8).ToString()
                                           + "," + (int.Parse(templatePropertyEntity.directionY) * 8).ToString()
                                           + ",\"TSS24.BF2\"," + templatePropertyEntity.angle + "," + templatePropertyEntity.font + ",\"" + templatePropertyEntity.text + "\"");

                                    }
                                }


                            }

                        }

                        printList.Add(" PRINT " + deviceInstance.printnumber);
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
            catch (Exception ex)
            {
                logger.Error("UsbBQPrinter PrintTxt err", ex);
            }
        }

        /// <summary>
        /// This sends a prepared buffer unchanged. Null returns false, and any object that is not a
        /// byte[] makes the cast throw InvalidCastException. Otherwise the method returns whatever
        /// Write2USB returns.
        /// </summary>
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
        /// This sends a fixed 40 mm by 30 mm job with one text line and one copy. It writes to the
        /// intPtr parameter, which hides the field, so it works before the field is assigned.
        /// </summary>
        internal void printUSBTest(DeviceInstance device, IntPtr intPtr)
        {
            // Each command here is ended by a single line-feed byte.
            byte[] nextLineByteArray = new byte[] { 0x0a };
            List<string> printList = new List<string>();
            printList.Add("SIZE 40 mm,30 mm");
            printList.Add("DIRECTION 0");
            printList.Add("REFERENCE 0,0");
            printList.Add("SET TEAR ON");
            printList.Add("CLS");
            printList.Add("TEXT 140,100,\"TSS24.BF2\",0,1,1,\"标签打印测试\"");
            printList.Add(" PRINT 1");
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
