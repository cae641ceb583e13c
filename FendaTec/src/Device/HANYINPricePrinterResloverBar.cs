/*
 * Builds a label-printer command stream from a LabelTemplate whose content JSON lists labels, each
 * holding its own list of elements. Every label becomes a complete command block: page size, mark,
 * direction and reference setup, clear, one BARCODE or TEXT line per element, PRINT with the
 * label's copy count, then SOUND. Each line is encoded with the default encoding and ended with CR
 * LF. The blocks are appended in order to one List<byte> that is returned as object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Models;

namespace FendaTec.Device
{
    class HANYINPricePrinterResloverBar : LabelReslover
    {

        public override object Reslover(LabelTemplate temp)
        {
            List<byte> bytes = new List<byte>();
            byte[] end = new byte[2] { 0x0D, 0x0A };
            List<TemplateEntity> labels = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
            foreach (TemplateEntity e in labels)
            {


                // The label's element list is round-tripped through JSON to get a typed
                // List<TemplatePropertyEntity>. The objects are fresh copies, so the defaults
                // written into them below do not reach e.
                List<TemplatePropertyEntity> labels1 = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(e.labelTemplate));
                List<string> responseMessages = new List<string>();
                responseMessages.Add("SIZE " + temp.width + " mm," + temp.height + " mm");
                responseMessages.Add("BLINE 2.54 mm,0 mm");
                responseMessages.Add("DIRECTION 1");
                responseMessages.Add("REFERENCE 0,0");
                responseMessages.Add("SET TEAR ON");
                responseMessages.Add("CLS");
                foreach (TemplatePropertyEntity c in labels1)
                {
                    // An element flagged as a barcode but with empty text falls through to the
                    // TEXT branch and is printed as empty text.
                    if (c.isBarCode == 1 && !string.IsNullOrEmpty(c.text))
                    {
                        // Only the part of the text before the first comma is encoded.
                        string[] infos = c.text.Split(',');
                        if (string.IsNullOrEmpty(c.barcodesize))
                        {
                            // The default is set on the element copy before it is used in the
                            // command.
                            c.barcodesize = "2,2";
                        }
                        // Positions are scaled by 8, so directionX "10" becomes 80. Non-numeric
                        // positions or height throw FormatException, since these parses sit
                        // outside any try.
                        responseMessages.Add("BARCODE " + (int.Parse(c.directionX) * 8) + "," + (int.Parse(c.directionY) * 8) + ",\"128\"," + int.Parse(c.height) + ",1," + c.angle + "," + c.barcodesize + ",\"" + infos[0] + "\"");
                    }
                    else
                    {
                        string[] sizes = c.font.Split(',');
                        string tsc = "2,2";
                        try
                        {
                            // Font "1,2" gives the scale "25,50". A non-numeric or single-part
                            // font makes the catch fall back to "2,2".
                            tsc = (int.Parse(sizes[0]) * 25) + "," + (int.Parse(sizes[1]) * 25);
                        }
                        catch
                        {
                            tsc = "2,2";
                        }
                        responseMessages.Add("TEXT " + (int.Parse(c.directionX) * 8) + "," + (int.Parse(c.directionY) * 8) + ",\"9\"," + c.angle + "," + tsc + ",\"" + c.text + "\"");
                    }
                }
                // The copy count is the label's printTicketNums, written as it stands.
                responseMessages.Add("PRINT " + e.printTicketNums);
                responseMessages.Add("SOUND 2,100");
                foreach (string response in responseMessages)
                {
                    if (!string.IsNullOrEmpty(response))
                    {
                        byte[] array = System.Text.Encoding.Default.GetBytes(response);
                        bytes.AddRange(array);
                        bytes.AddRange(end);
                    }
                }
            }

            return bytes;
        }
    }
}
