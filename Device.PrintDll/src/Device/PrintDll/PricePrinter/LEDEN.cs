/*
 * Builds job-framed label commands for a different printer command set. Each template is wrapped
 * in JOB, a DEF setup line, START, the element commands, QTY and END/JOBE, then encoded and
 * terminated with CR LF like the base class. Positions, label size and the blind value are
 * converted by GetDot. Angles and font sizes have their own mappings.
 */
using Device.PrintDll.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Device.PrintDll.PricePrinter
{
    public class LEDEN : DEFAULT
    {
        /// <summary>
        /// Fed through GetDot into the TO setting, so "3" becomes 24.
        /// </summary>
        protected string blind = "3";
        public LEDEN()
        {
            EndData = [(byte)0x0D, (byte)0x0A];
        }
        public override byte[] ConvertModel(object obj)
        {
            List<byte> list = new();
            LabelModel model = ((dynamic)obj).ToObject<LabelModel>();
            var content = model.content;
            string width = model.width;
            string height = model.height;
            foreach (var item in content)
            {
                // Width "40" and height "30" give PW=320 and PH=240; Direction 0 selects DR=2 and
                // any other value DR=1.
                List<string> cmds = new()
                {
                    "JOB",
                    "DEF DK=8,MK=1,TO=" + GetDot(blind) + 
                    ",PW=" + GetDot(width) +
                    ",PH=" + GetDot(height) 
                    + ",DR=" + (Direction==0?"2":"1")
                };
                cmds.Add("START");
                foreach (var entity in item.labelTemplate)
                {
                    // Unlike the base class, entries with empty text produce no commands.
                    if (entity.isBarCode == 1 && !string.IsNullOrEmpty(entity.text))
                    {
                        string[] barcodes = entity.text.Split(',');
                        cmds.AddRange(GetBarcode(barcodes[0],
                            entity.directionX, entity.directionY,
                            entity.height, entity.angle, entity.barcodesize));
                    }
                    else if(!string.IsNullOrEmpty(entity.text))
                    {
                        cmds.AddRange(GetText(entity.text,
                            entity.directionX, entity.directionY,
                            entity.angle, entity.font));
                    }
                }
                cmds.Add("QTY P=" + item.printTicketNums);
                cmds.Add("END");
                cmds.Add("JOBE");
                foreach (var cmd in cmds)
                {
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        var cb = Encoding.Default.GetBytes(cmd);
                        list.AddRange(cb);
                        list.AddRange(EndData);
                    }
                }
            }
            return list.ToArray();
        }

        public override List<string> GetText(string text, string directionX, string directionY, string angle, string font)
        {
            List<string> cmds = new();
            var fonts = font.Split(',');
            // Font "2,3" gives WD=44, LG=66; the text itself follows on its own line.
            cmds.Add($"FONT TP=103,DR={GetAngle(angle)},WD={GetWordSize(fonts[0])},LG={GetWordSize(fonts[1])}");
            cmds.Add($"TEXT X={GetDot(directionX)},Y={GetDot(directionY)},L=1");
            cmds.Add(text);
            return cmds;
        }

        public override List<string> GetBarcode(string barcode, string directionX, string directionY, string height, string angle, string barcodesize)
        {
            var bs = barcodesize.Split(',');
            List<string> cmds = new();
            // barcodesize needs at least two comma parts, for NW and RA, or bs[1] throws; the
            // barcode data is sent as the next line.
            cmds.Add($"BCD TP=8,X={GetDot(directionX)},Y={GetDot(directionY)},DR={GetAngle(angle)},NW={bs[0]},RA={bs[1]},HT={height},CD=1,HR=1");
            cmds.Add(barcode);
            return cmds;
        }

        private string GetAngle(string angle)
        {
            int int_angle = int.Parse(angle);
            // Maps angle 0 to 1, 270 to 2, 180 to 3; 90 gives 0 and is returned as "4". For 0:
            // (360 - 0 + 90) / 90 = 5, and 5 % 4 = 1.
            int result = (360 - int_angle + 90) / 90 % 4;
            return result != 0 ? result.ToString() : "4";
        }
        string GetWordSize(string size)
        {
            // Each font factor is multiplied by 22; "3" gives "66".
            return (int.Parse(size) * 22).ToString();
        }
        protected virtual string GetDot(string size)
        {
            // Multiplies by 8 and rounds to a whole number using Math.Round's default half-to-even
            // rule; "2.5" gives 20 and "0.0625" gives 0. Parsing uses the current culture's
            // decimal separator.
            return Math.Round(float.Parse(size) * 8).ToString();
        }
    }
}
