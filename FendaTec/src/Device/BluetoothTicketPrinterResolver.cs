/*
 * Turns a JSON array of print entries into one ESC/POS byte stream for a receipt printer. The
 * result is a List<byte> boxed as object, or null when the JSON text is null or empty. A font
 * select (ESC M 0) is written once. Each entry is then reset with ESC @, aligned with ESC a from
 * its layout, and emitted as a logo, sized text or QR code; the images come from ModelResolver's
 * PrintLogo and PrintQrcode. Line feeds, an optional cut sequence and a final reset follow, all
 * driven by the shared device settings.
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
    class BluetoothTicketPrinterResolver : ModelResolver
    {
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public override object Resolver(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            List<PrintEntity> printEntities = JsonConvert.DeserializeObject<List<PrintEntity>>(json);
            List<byte> bytes = new List<byte>();

            // A JSON null or an empty array adds nothing, so an empty list is returned rather than
            // null.
            if (printEntities != null && printEntities.Count > 0)
            {
                bytes.AddRange(new byte[] { 0x1B, 0x4D, 0x30 });

                for (int i = 0; i < printEntities.Count; i++)
                {

                    bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    // A missing layout becomes "0", so the hex text "1B6130" yields ESC a followed
                    // by the character '0'; layout "1" gives "1B6131". The layout is appended as
                    // text, so it is expected to be a single character.
                    string layout = string.IsNullOrEmpty(printEntities[i].layout) ? "0" : printEntities[i].layout;
                    bytes.AddRange(HexUtils.HexStringToByte("1B613" + layout));

                    // Logo takes precedence: isLogo "1" prints an image whatever isQRCode holds.
                    // Otherwise isQRCode that is null, empty or "0" means plain text, and any
                    // other value means QR.
                    if (!string.IsNullOrEmpty(printEntities[i].isLogo) && printEntities[i].isLogo == "1")
                    {
                        bytes.AddRange(PrintLogo(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }
                    else if (string.IsNullOrEmpty(printEntities[i].isQRCode) || printEntities[i].isQRCode == "0")
                    {
                        logger.Info("bloothprint:" + printEntities[i].content);

                        int hSize = printEntities[i].heightLevel;
                        int wSize = printEntities[i].widthLevel;
                        // Width goes in the high nibble and height in the low.
                        byte level = (byte)((wSize << 4) + hSize & 0xFF);
                        // For example widthLevel 1 and heightLevel 2 give the GS ! byte 0x12.
                        bytes.AddRange(new byte[] { 0x1D, 0x21, level });
                        bytes.AddRange(Encoding.Default.GetBytes(printEntities[i].content + "\n"));
                    }
                    else
                    {
                        logger.Info("bloothprint:" + printEntities[i].content);

                        bytes.AddRange(PrintQrcode(printEntities[i].content));
                        bytes.AddRange(new byte[] { 0x1B, 0x40 });
                    }

                }

                //【只有打印指令没有切纸指令的】 或 【切纸指令中没有走纸操作的】 之前可以通过软件后走几行再切掉，这样走纸不统一，经常走纸过多，所以加上这个，
                if (string.IsNullOrEmpty(device.linefeednumber))
                {
                    // The default is written back into the shared device object, so later calls
                    // for the same device also see "1".
                    device.linefeednumber = "1";
                }
                //linefeednumber 走纸行数 可以为空
                for (int j = 0; j < Convert.ToInt32(device.linefeednumber); j++)
                {
                    bytes.AddRange(new byte[] { 0x0A });
                }
                // The cut bytes come after the feeds. With ordertype "1" the order string is sent
                // as text in the default encoding, otherwise it is read as hex digits.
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
