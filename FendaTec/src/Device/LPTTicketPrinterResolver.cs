/*
 * Converts a JSON array of print entries into an ESC/POS byte stream for a receipt printer. The
 * printer is reset once before the loop rather than before every entry, and text size is set with
 * ESC ! flags that allow only normal or double size. Logo and QR entries go through
 * ModelResolver's image helpers and are each followed by a reset. Line feeds, an optional cut
 * sequence read as hex from device.order and a final reset close the stream. Null or empty JSON
 * yields null; a JSON null or an empty array yields an empty list.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device
{
    class LPTTicketPrinterResolver : ModelResolver
    {
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public override object Resolver(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            List<PrintEntity> printEntities = JsonConvert.DeserializeObject<List<PrintEntity>>(json);
            List<byte> bytes = new List<byte>();
            if (printEntities != null && printEntities.Count > 0)
            {
                // With only this one reset, a text entry's size setting carries over until a later
                // ESC !, ESC @ or the end of the job.
                bytes.AddRange(new byte[] { 0x1B, 0x40 });
                for (int i = 0; i < printEntities.Count; i++)
                {
                    string layout = string.IsNullOrEmpty(printEntities[i].layout) ? "0" : printEntities[i].layout;
                    // A missing layout becomes "0"; layout "1" gives the hex text "1B6131".
                    bytes.AddRange(HexUtils.HexStringToByte("1B613" + layout));
                    if (!string.IsNullOrEmpty(printEntities[i].isLogo) && printEntities[i].isLogo == "1")
                    {
                        bytes.AddRange(PrintLogo(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(printEntities[i].isQRCode) || printEntities[i].isQRCode == "0")
                    {
                        logger.Info("lpt print:" + printEntities[i].content);

                        int hSize = printEntities[i].heightLevel;
                        int wSize = printEntities[i].widthLevel;

                        // heightLevel goes to bit 4 (0x10) and widthLevel to bit 5 (0x20), so
                        // height 1 and width 1 give 0x30.
                        byte level = (byte)((hSize << 4) + (wSize << 5) & 0xFF);
                        // If either level is 2 or more, the entry prints at normal size (0x00)
                        // rather than with one side enlarged.
                        if (hSize < 2 && wSize < 2)
                        {
                            bytes.AddRange(new byte[] { 0x1B, 0x21, level });
                        }
                        else
                        {
                            bytes.AddRange(new byte[] { 0x1B, 0x21, 0x00 });
                        }
                        bytes.AddRange(Encoding.Default.GetBytes(printEntities[i].content + "\n"));
                    }
                    else
                    {
                        bytes.AddRange(PrintQrcode(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }

                }
                //【只有打印指令没有切纸指令的】 或 【切纸指令中没有走纸操作的】 之前可以通过软件后走几行再切掉，这样走纸不统一，经常走纸过多，所以加上这个，
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    // The default is stored back on the shared device, so later jobs also read
                    // "1".
                    device.linefeednumber = "1";
                }
                //linefeednumber 走纸行数 可以为空
                for (int j = 0; j < Convert.ToInt32(device.linefeednumber); j++)
                {
                    bytes.AddRange(new byte[] { 0x0A });
                }
                // The cut sequence is always read as hex digits; this class has no ordertype
                // switch.
                if ("1".Equals(device.iscut))
                {
                    bytes.AddRange(HexUtils.HexStringToByte(device.order));
                }
                bytes.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return bytes;
        }
    }
}
