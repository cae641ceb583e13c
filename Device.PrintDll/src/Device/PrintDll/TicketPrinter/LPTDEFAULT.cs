/*
 * Builds the ticket bytes for printers driven by ESC ! print modes. It follows
 * DEFAULT.ConvertModel, but it has no image branch and packs bold, height and width into one ESC !
 * byte. Logos and QR codes still go through the inherited PrintLogo, PrintQrcode and PrintPic,
 * each followed by ESC @.
 */
using System.Collections.Generic;
using System.Linq;
using Device.PrintDll.Models;
using System.Diagnostics;

namespace Device.PrintDll.TicketPrinter
{
    public class LPTDEFAULT : DEFAULT
    {
        public override byte[] ConvertModel(dynamic obj)
        {
            List<TicketModelEntity> list = obj.ToObject<List<TicketModelEntity>>();
            var Bytestr = new List<byte> { (byte)0x1B, (byte)0x40 };
            list.ForEach(i =>
              {

                  var layout = string.IsNullOrEmpty(i.layout) ? "0" : i.layout;
                  Bytestr.AddRange(HexStringUtils.HexStringToByte("1B613" + layout));
                  // There is no isImg test here, so an element flagged as an image prints as text
                  // or as a QR code, depending on isQRCode.
                  if (!string.IsNullOrEmpty(i.isLogo) && i.isLogo == "1")
                  {
                      Bytestr.AddRange(PrintLogo(i.content, i.widthLevel, i.heightLevel, i.isZoom));
                      Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });
                      return;
                  }
                  else
                  {
                      if (string.IsNullOrEmpty(i.isQRCode) || i.isQRCode == "0")
                      {
                          int bold;
                          if (!int.TryParse(i.bold, out bold))
                          {
                              bold = 0;
                          }
                          Trace.TraceInformation("print:" + i.content);
                          var h = i.heightLevel;
                          var w = i.widthLevel;
                          // Only levels below 2 are encoded: bit 4 is height, bit 5 is width and
                          // bit 3 is bold, so height 1, width 1 and bold 1 give 16 + 32 + 8 =
                          // 0x38.
                          if (h < 2 && w < 2)
                          {
                              byte a = (byte)(((h << 4) + (w << 5) + (bold << 3)) & 0xFF);
                              Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x21, a });
                          }
                          else
                          {
                              // With either level at 2 or more, mode byte 0 is sent, so the text
                              // prints at normal size and without bold.
                              Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x21, 0x0000 });
                          }
                          Bytestr.AddRange(System.Text.Encoding.Default.GetBytes(i.content + "\n"));
                          return;
                      }
                      else
                      {
                          Trace.TraceInformation("print:" + i.content);
                          Bytestr.AddRange(PrintQrcode(i.content));
                          Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });
                          return;
                      }

                  }
              });
            for (int a = 0; a < Line; a++)
            {
                Bytestr.AddRange(new byte[] { (byte)0x0A });
            }
            if (Beep == 1) Bytestr.AddRange(BeepOrder);
            if (CutOrder != null) Bytestr.AddRange(CutOrder);
            Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });

            return Bytestr.ToArray();
        }
    }
}
