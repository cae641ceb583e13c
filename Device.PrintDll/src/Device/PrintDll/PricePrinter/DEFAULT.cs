/*
 * Turns a label model into a byte stream of text commands for a price label printer. Each template
 * becomes one block: page setup lines, one command per element from GetText or GetBarcode, a PRINT
 * line with the copy count and, on the first and last template, a SOUND line. Every command is
 * encoded with the system default encoding and followed by EndData. Subclasses change the font
 * name and terminator, or override the element builders and ConvertModel.
 */
using Device.PrintDll.Models;
using System.Collections.Generic;
using System.Text;

namespace Device.PrintDll.PricePrinter
{
    public class DEFAULT
    {
        /// <summary>
        /// Font name quoted into every TEXT command; subclasses may replace it.
        /// </summary>
        public string CharacterName { get; set; } = "TSS24.BF2";
        public string BarcodeStyle { get; set; } = "128";
        /// <summary>
        /// Bytes appended after every command; a single line feed here.
        /// </summary>
        public byte[] EndData { get; set; } = [(byte)0x0a];
        public int Direction { get; set; } = 1;

        public virtual byte[] ConvertModel(object obj)
        {
            List<byte> list = new();
            LabelModel model = ((dynamic)obj).ToObject<LabelModel>();
            var content = model.content;
            string width = model.width;
            string height = model.height;
            // Counts templates so the SOUND line goes to the first and last block; with three
            // templates, blocks 1 and 3 get it, and with one template it is added once.
            int labelNumber = 0;
            foreach (var item in content)
            {
                List<string> cmds = new()
                {
                    $"SIZE {width} mm,{height} mm",
                    "BLINE 2.54 mm,0 mm",
                    "DIRECTION " + Direction.ToString(),
                    "REFERENCE 0,0",
                    "SET TEAR ON",
                    "CLS"
                };
                foreach (var entity in item.labelTemplate)
                {
                    if (entity.isBarCode == 1 && !string.IsNullOrEmpty(entity.text))
                    {
                        // Only the text before the first comma is printed; "12345,abc" prints
                        // "12345".
                        string[] barcodes = entity.text.Split(',');
                        cmds.AddRange(GetBarcode(barcodes[0],
                            entity.directionX, entity.directionY,
                            entity.height, entity.angle, entity.barcodesize));
                    }
                    else
                    {
                        // Every entry not drawn as a barcode goes here, including one whose text
                        // is empty.
                        cmds.AddRange(GetText(entity.text,
                            entity.directionX, entity.directionY,
                            entity.angle, entity.font));
                    }
                }
                cmds.Add("PRINT " + item.printTicketNums);
                labelNumber++;
                if (labelNumber == 1 || labelNumber == content.Count)
                {
                    cmds.Add("SOUND 1,100");
                }
                foreach (var cmd in cmds)
                {
                    // Empty commands are dropped so no bare terminator is written.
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
        public virtual List<string> GetBarcode(string barcode,
            string directionX, string directionY, string height,
            string angle, string barcodesize)
        {
            List<string> cmds = new();
            // directionX "5", directionY "10" give "BARCODE 40,80,"128",...". height, angle and
            // barcodesize are inserted as given, so a comma list in barcodesize fills several
            // parameters. Non-integer coordinates make int.Parse throw.
            cmds.Add($"BARCODE {int.Parse(directionX) * 8}," +
                $"{int.Parse(directionY) * 8}," +
                $"\"{BarcodeStyle}\"," +
                $"{height},1,{angle},{barcodesize},\"{barcode}\"");
            return cmds;
        }
        public virtual List<string> GetText(string text,
            string directionX, string directionY,
            string angle, string font)
        {
            List<string> cmds = new();
            // Same scaling by 8 as barcodes; font is inserted as given, so "2,3" becomes two
            // parameters after the angle.
            cmds.Add($"TEXT {int.Parse(directionX) * 8}," +
                $"{int.Parse(directionY) * 8}," +
                $"\"{CharacterName}\"" +
                $",{angle},{font},\"{text}\"");
            return cmds;
        }
    }
}
