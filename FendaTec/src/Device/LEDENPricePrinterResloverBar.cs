/*
 * Builds a job-based label-printer command stream from a LabelTemplate, with one JOB … JOBE block
 * per label in the template's content JSON. GetDot, GetAngle and GetWordSize convert page size,
 * positions, angles and font sizes into the numbers the commands take. Each command line is
 * encoded with the default encoding and ended with CR LF, as is the data line that follows each
 * barcode or text command. The result is a List<byte> returned as object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using FendaTec.Models;

namespace FendaTec.Device
{
    class LEDENPricePrinterResloverBar : LabelReslover
    {

        public override object Reslover(LabelTemplate temp)
        {
            List<byte> bytes = new List<byte>();
            byte[] end = new byte[2] { 0x0D, 0x0A };

            int w = int.Parse(temp.width);
            int spacing = int.Parse(string.IsNullOrEmpty(temp.labelinterval) ? "0" : temp.labelinterval);
            int row = int.Parse(string.IsNullOrEmpty(temp.labelrow) ? "1" : temp.labelrow);
            // The page width spans every label in a row plus the gaps between them. Width 40,
            // interval 2 and 3 labels per row give 40 + 2 × 42 = 124, which GetDot turns into 992.
            // An empty interval counts as 0 and an empty row count as 1.
            string width = GetDot(((int)(w + (row - 1) * (spacing + w))).ToString() ?? "");

            List<TemplateEntity> labels = JsonConvert.DeserializeObject<List<TemplateEntity>>(temp.content);
            string height = GetDot(temp.height);
            foreach (TemplateEntity e in labels)
            {
                List<TemplatePropertyEntity> labels1 = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(e.labelTemplate));

                List<string> responseMessages = new List<string>();
                responseMessages.Add("JOB");
                responseMessages.Add("DEF DK=8,PW=" + width + ",PH=" + height + ",DR=1");
                responseMessages.Add("START");

                // Elements with empty text are skipped entirely, whatever their barcode flag.
                foreach (TemplatePropertyEntity c in labels1)
                {
                    if (c.isBarCode == 1 && !string.IsNullOrEmpty(c.text))
                    {
                        string[] infos = c.text.Split(',');
                        // barcodesize must hold two comma-separated parts: the first becomes NW
                        // and the second RA. There is no default here, so a null or single-part
                        // value throws.
                        string[] sizes = c.barcodesize.Split(',');
                        responseMessages.Add("BCD TP=8,X=" + GetDot(c.directionX) + ",Y=" + GetDot(c.directionY) + ",DR=" + GetAngle(c.angle) + ",NW=" + sizes[0] + ",RA=" + sizes[1] + ",HT=" + c.height + ",CD=1,HR=1");
                        // The barcode data goes on its own line after the BCD command; only the
                        // text before the first comma is used.
                        responseMessages.Add(infos[0]);
                    }
                    else if (!string.IsNullOrEmpty(c.text))
                    {
                        string[] sizes = c.font.Split(',');
                        // Font "2,3" gives WD=44 and LG=66 through GetWordSize.
                        responseMessages.Add("FONT TP=103,DR=" + GetAngle(c.angle) + ",WD=" + GetWordSize(sizes[0]) + ",LG=" + GetWordSize(sizes[1]));
                        responseMessages.Add("TEXT X=" + GetDot(c.directionX) + ",Y=" + GetDot(c.directionY) + ",L=1");
                        responseMessages.Add(c.text);
                    }
                }
                responseMessages.Add("QTY P=" + e.printTicketNums);
                responseMessages.Add("END");
                responseMessages.Add("JOBE");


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

        private string GetWordSize(string size)
        {
            // Multiplies by 22, so "2" becomes "44"; non-numeric input throws FormatException.
            return ((int.Parse(size) * 22)) + "";
        }

        private string GetAngle(string angle)
        {
            // Maps 0 to "1", 90 to "4", 180 to "3" and 270 to "2"; for example 180 gives (360 −
            // 180 + 90) / 90 = 3. Integer division truncates other angles, so 45 gives 405 / 90 =
            // 4, then 0, then "4".
            int a = ((360 - int.Parse(angle) + 90) / 90) % 4;
            return a == 0 ? "4" : a + "";
        }

        private string GetDot(string size)
        {
            // Multiplies by 8 and rounds with Math.Round's default to-even rule, so "2.5" gives
            // "20" and 0.3125 × 8 = 2.5 gives "2".
            return (Math.Round(float.Parse(size) * 8) + "");
        }
    }
}
