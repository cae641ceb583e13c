/*
 * Converts a JSON array of print entries into one ESC/POS byte stream for a receipt printer. Each
 * entry starts with a reset and an alignment taken from its layout, and is printed as sized text,
 * a logo or a QR code. Logos and QR codes are forced to the centre whatever the layout says. Line
 * feeds, an optional cut sequence and a final reset come from the shared device settings and are
 * appended after all entries. Null or empty JSON returns null, while a JSON null or an empty array
 * returns an empty List<byte>.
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
    class SerialPortTicketPrinterResolver : ModelResolver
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

                for (int i = 0; i < printEntities.Count; i++)
                {
                    // The per-entry reset clears the text size and alignment set by the previous
                    // entry.
                    bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    // A missing layout becomes "0"; layout "1" gives the hex text "1B6131".
                    string layout = string.IsNullOrEmpty(printEntities[i].layout) ? "0" : printEntities[i].layout;
                    bytes.AddRange(HexUtils.HexStringToByte("1B613" + layout));

                    // Logo takes precedence over QR. isQRCode that is null, empty or "0" means
                    // plain text, and any other value means QR.
                    if (!string.IsNullOrEmpty(printEntities[i].isLogo) && printEntities[i].isLogo == "1")
                    {
                        // ESC a 1 replaces the alignment just written, so the logo is centred even
                        // when the layout is 0 or 2.
                        bytes.AddRange(new byte[] { 0x1B, 0x61, 0x01 });
                        bytes.AddRange(PrintLogo(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(printEntities[i].isQRCode) || printEntities[i].isQRCode == "0")
                    {
                        logger.Info("serialprint:" + printEntities[i].content);

                        int hSize = printEntities[i].heightLevel;
                        int wSize = printEntities[i].widthLevel;
                        // Width goes in the high nibble and height in the low.
                        byte level = (byte)((wSize << 4) + hSize & 0xFF);
                        // For example widthLevel 0 and heightLevel 1 give 0x01, which doubles only
                        // the height.
                        bytes.AddRange(new byte[] { 0x1D, 0x21, level });
                        bytes.AddRange(Encoding.Default.GetBytes(printEntities[i].content + "\n"));
                    }
                    else
                    {
                        logger.Info("serialprint:" + printEntities[i].content);

                        // The QR code is centred in the same way, overriding the entry's layout.
                        bytes.AddRange(new byte[] { 0x1B, 0x61, 0x01 });
                        bytes.AddRange(PrintQrcode(printEntities[i].content));
                        // The reset undoes the zero line spacing left by PrintPic.
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }

                }

                //【只有打印指令没有切纸指令的】 或 【切纸指令中没有走纸操作的】 之前可以通过软件后走几行再切掉，这样走纸不统一，经常走纸过多，所以加上这个，
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    // The default is written back into the shared device, so later jobs read "1"
                    // as well.
                    device.linefeednumber = "1";
                }
                //linefeednumber 走纸行数 可以为空
                for (int j = 0; j < Convert.ToInt32(device.linefeednumber); j++)
                {
                    bytes.AddRange(new byte[] { 0x0A });
                }
                // With ordertype "1" the order string is sent as text in the default encoding,
                // otherwise it is read as hex digits.
                if ("1".Equals(device.iscut))
                {
                    if ("1".Equals(device.ordertype))
                    {
                        bytes.AddRange(Encoding.Default.GetBytes(device.order));
                    }
                    else
                    {
                        bytes.AddRange(HexUtils.HexStringToByte(device.order));
                    }
                }
                // The closing ESC @ leaves the printer at its defaults after the job.
                bytes.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return bytes;
        }
    }
}
