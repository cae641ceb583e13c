/*
 * Converts a JSON array of print entries into one ESC/POS byte stream for a receipt printer. Each
 * entry starts with a reset and an alignment command and is printed as a logo, sized text or QR
 * code; the images come from ModelResolver's helpers. After the entries come line feeds, an
 * optional cut sequence and a final reset, all taken from the shared device settings. Null or
 * empty JSON returns null, while a JSON null or an empty array returns an empty List<byte>.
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
    class USBTicketPrinterResolver : ModelResolver
    {
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public override object Resolver(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            List<PrintEntity> printEntities = JsonConvert.DeserializeObject<List<PrintEntity>>(json);
            List<byte> bytes = new List<byte>();

            if (printEntities != null && printEntities.Count > 0)
            {

                for (int i = 0; i < printEntities.Count; i++)
                {

                    // Resetting before each entry clears the size and alignment left by the
                    // previous one.
                    bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    // A missing layout becomes "0", giving the hex text "1B6130"; layout "2" gives
                    // "1B6132".
                    string layout = string.IsNullOrEmpty(printEntities[i].layout) ? "0" : printEntities[i].layout;
                    bytes.AddRange(HexUtils.HexStringToByte("1B613" + layout));

                    // Logo takes precedence over QR. isQRCode that is null, empty or "0" means
                    // plain text, and any other value means QR.
                    if (!string.IsNullOrEmpty(printEntities[i].isLogo) && printEntities[i].isLogo == "1")
                    {
                        bytes.AddRange(PrintLogo(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(printEntities[i].isQRCode) || printEntities[i].isQRCode == "0")
                    {
                        logger.Info("netprint:" + printEntities[i].content);

                        int hSize = printEntities[i].heightLevel;
                        int wSize = printEntities[i].widthLevel;
                        // GS ! takes width in the high nibble and height in the low one. Height 1
                        // and width 1 give 0x11. Values above 15 spill into the other nibble.
                        byte level = (byte)((wSize << 4) + hSize & 0xFF);
                        bytes.AddRange(new byte[] { 0x1D, 0x21, level });
                        // The trailing newline puts each text entry on its own line.
                        bytes.AddRange(Encoding.Default.GetBytes(printEntities[i].content + "\n"));
                    }
                    else
                    {
                        logger.Info("netprint:" + printEntities[i].content);
                        bytes.AddRange(PrintQrcode(printEntities[i].content));
                        // The reset after the image undoes the zero line spacing set by PrintPic.
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }

                }

                //【只有打印指令没有切纸指令的】 或 【切纸指令中没有走纸操作的】 之前可以通过软件后走几行再切掉，这样走纸不统一，经常走纸过多，所以加上这个，
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    // The default is stored back on the shared device object, so later jobs also
                    // read "1".
                    device.linefeednumber = "1";
                }
                //linefeednumber 走纸行数 可以为空
                for (int j = 0; j < Convert.ToInt32(device.linefeednumber); j++)
                {
                    bytes.AddRange(new byte[] { 0x0A });
                }

                // The cut is added only when iscut is exactly "1". With ordertype "1" the order is
                // sent as text in the default encoding, otherwise it is read as hex digits.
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
                // The closing ESC @ returns the printer to its defaults after the job.
                bytes.AddRange(new byte[] { 0x1B, 0x40 });
            }
            return bytes;
        }
    }
}
