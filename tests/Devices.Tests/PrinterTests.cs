using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ZXing;

namespace Devices.Tests
{
    /// <summary>
    /// Device.PrintDll converters as PrinterProvider joins them: CutOrder, Beep and Line set, then
    /// ConvertModel of the print request; SDK printers (ConvertModel null) print through Print.
    /// </summary>
    public class PrinterTests
    {
        const string Url = "https://pos.example/r/42";

        static readonly JArray Ticket = JArray.Parse(
            "[{content:'Receipt',layout:'1',bold:'1',widthLevel:1,heightLevel:1}," +
            " {content:'Total 12.50',layout:'0',bold:'0',widthLevel:0,heightLevel:0}]");

        static readonly JObject Label = JObject.Parse(
            "{width:'40',height:'30',content:[{printTicketNums:'1',labelTemplate:[" +
            "{text:'Apple 1.00',isBarCode:0,font:'1,1',angle:'0',directionX:'2',directionY:'3'}," +
            "{text:'6901234567892',isBarCode:1,height:'40',angle:'0',barcodesize:'2,2',directionX:'2',directionY:'10'}]}]}");

        [Theory]
        [InlineData("DEFAULT", "1B40" + "1B6131" + "1B4501" + "1D2111'Receipt'0A" + "1B6130" + "1B4500" + "1D2100'Total 12.50'0A")]
        [InlineData("LPTDEFAULT", "1B40" + "1B6131" + "1B2138'Receipt'0A" + "1B6130" + "1B2100'Total 12.50'0A")]
        public void TicketConverterWritesEscPos(string cls, string lines)
        {
            var dll = Driver.Printer("TicketPrinter." + cls);
            dll.Set("CutOrder", Hex.Bytes("1D564200"));
            dll.Set("Beep", 1);
            dll.Set("Line", 3);
            var expected = Hex.Spec(lines) + "0A0A0A" + "1B420201" + "1D564200" + "1B40";
            Assert.Equal(expected, Hex.Of(dll.Call<byte[]>("ConvertModel", Ticket)));
        }

        /// <summary>The QR line is a 24-dot raster (ESC 3 0, then ESC * 33 bands) that scans back to the text.</summary>
        [Theory]
        [InlineData("DEFAULT", true)]
        [InlineData("NORVONEX", false)]
        public void TicketConverterRastersQrCode(string cls, bool feedAfterBand)
        {
            var bytes = Driver.Printer("TicketPrinter." + cls).Call<byte[]>("ConvertModel", JArray.Parse($"[{{content:'{Url}',isQRCode:'1',layout:'1'}}]"));
            using (var image = Raster(bytes, "1B6131", feedAfterBand))
                Assert.Equal(Url, new BarcodeReader().Decode(image)?.Text);
        }

        /// <summary>A logo (base64 PNG) is shrunk into its box (70 dots for widthLevel 1) and rastered the same way.</summary>
        [Fact]
        public void TicketConverterRastersLogo()
        {
            string png;
            using (var logo = new Bitmap(140, 28))
            using (var g = Graphics.FromImage(logo))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 0, 70, 28);
                logo.Save(ms, ImageFormat.Png);
                png = Convert.ToBase64String(ms.ToArray());
            }
            var bytes = Driver.Printer("TicketPrinter.DEFAULT").Call<byte[]>("ConvertModel",
                JArray.Parse($"[{{content:'{png}',isLogo:'1',isZoom:'1',widthLevel:1,heightLevel:1,layout:'2'}}]"));
            using (var image = Raster(bytes, "1B6132", true))
            {
                Assert.Equal(70, image.Width);
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(20, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(50, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(20, 20).ToArgb());
            }
        }

        /// <summary>Reads back a one-picture ticket: reset, alignment, the raster, reset, final reset.</summary>
        static Bitmap Raster(byte[] bytes, string align, bool feedAfterBand)
        {
            Assert.Equal("1B40" + align + "1B3300", Hex.Of(bytes.Take(8)));
            var at = 8;
            var bands = Enumerable.Range(0, 20).TakeWhile(_ => bytes[at] == 0x1B && bytes[at + 1] == 0x2A).Select(_ =>
            {
                Assert.Equal(33, bytes[at + 2]);
                var band = bytes.Skip(at + 5).Take((bytes[at + 3] + 256 * bytes[at + 4]) * 3).ToArray();
                at += 5 + band.Length;
                Assert.Equal(feedAfterBand, bytes[at] == 0x0A);
                at += feedAfterBand ? 1 : 0;
                return band;
            }).ToList();
            Assert.Equal("1B40" + "1B40", Hex.Of(bytes.Skip(at)));
            var image = new Bitmap(bands[0].Length / 3, bands.Count * 24);
            for (var x = 0; x < image.Width; x++)
                for (var y = 0; y < image.Height; y++)
                    image.SetPixel(x, y, (bands[y / 24][x * 3 + y % 24 / 8] & (0x80 >> y % 8)) != 0 ? Color.Black : Color.White);
            return image;
        }

        [Theory]
        [InlineData("LabelPrinter.DEFAULT", "SIZE 40 mm,30 mm\nDIRECTION 0\nREFERENCE 0,0\nSET TEAR ON\nCLS\n" +
            "TEXT 16,24,\"TSS24.BF2\",0,1,1,\"Apple 1.00\"\nBARCODE 16,80,\"128\",40,1,0,2,2,\"6901234567892\"\nPRINT 1\nSOUND 1,100\n")]
        [InlineData("LabelPrinter.HANYIN", "SIZE 40 mm,30 mm\r\nDIRECTION 0\r\nREFERENCE 0,0\r\nSET TEAR ON\r\nCLS\r\n" +
            "TEXT 16,24,\"9\",0,25,25,\"Apple 1.00\"\r\nBARCODE 16,80,\"128\",40,1,0,2,2,\"6901234567892\"\r\nPRINT 1\r\nSOUND 1,100\r\n")]
        [InlineData("LabelPrinter.LEDEN", "JOB\r\nDEF DK=8,MK=1,TO=24,PW=320,PH=240,DR=2\r\nSTART\r\nFONT TP=103,DR=1,WD=22,LG=22\r\n" +
            "TEXT X=16,Y=24,L=1\r\nApple 1.00\r\nBCD TP=8,X=16,Y=80,DR=1,NW=2,RA=2,HT=40,CD=1,HR=1\r\n6901234567892\r\nQTY P=1\r\nEND\r\nJOBE\r\n")]
        [InlineData("PricePrinter.DEFAULT", "SIZE 40 mm,30 mm\nBLINE 2.54 mm,0 mm\nDIRECTION 1\nREFERENCE 0,0\nSET TEAR ON\nCLS\n" +
            "TEXT 16,24,\"TSS24.BF2\",0,1,1,\"Apple 1.00\"\nBARCODE 16,80,\"128\",40,1,0,2,2,\"6901234567892\"\nPRINT 1\nSOUND 1,100\n")]
        [InlineData("PricePrinter.HANYIN", "SIZE 40 mm,30 mm\r\nBLINE 2.54 mm,0 mm\r\nDIRECTION 1\r\nREFERENCE 0,0\r\nSET TEAR ON\r\nCLS\r\n" +
            "TEXT 16,24,\"9\",0,25,25,\"Apple 1.00\"\r\nBARCODE 16,80,\"128\",40,1,0,2,2,\"6901234567892\"\r\nPRINT 1\r\nSOUND 1,100\r\n")]
        [InlineData("PricePrinter.LEDEN", "JOB\r\nDEF DK=8,MK=1,TO=24,PW=320,PH=240,DR=1\r\nSTART\r\nFONT TP=103,DR=1,WD=22,LG=22\r\n" +
            "TEXT X=16,Y=24,L=1\r\nApple 1.00\r\nBCD TP=8,X=16,Y=80,DR=1,NW=2,RA=2,HT=40,CD=1,HR=1\r\n6901234567892\r\nQTY P=1\r\nEND\r\nJOBE\r\n")]
        public void LabelConverterWritesPrinterLanguage(string cls, string expected)
        {
            Assert.Equal(expected, Encoding.UTF8.GetString(Driver.Printer(cls).Call<byte[]>("ConvertModel", Label)));
        }

        [Theory]
        [InlineData("LabelPrinter.ARGOX")]
        [InlineData("PricePrinter.ARGOX")]
        public void ArgoxPrintsThroughItsUsbLibrary(string cls)
        {
            var dll = Driver.Printer(cls);
            using (var dev = new DevDir())
            {
                Assert.Null(dll.Call("ConvertModel", Label));
                Assert.True(dll.Call<bool>("Print", Label));
                Assert.Equal("ORIGIN 0,0\nOPTION 2\nBACKFEED F\nDARKNESS 12\nDIRECTION B\nDELETE *\nnop_middle\r\nnop_front\r\n" +
                    "TEXT 16,24,20,20,宋体,1,text0,Apple 1.00\nBARCODE 16,80,0,1,2,3,40,B,6901234567892\nPRINT 1\n", dev.Read("usblp"));
            }
        }

        [DllImport("libc")]
        static extern int unlink(string path);

        /// <summary>The scale's built-in printer: text lines, and the QR saved as a BMP the board prints.</summary>
        [Fact]
        public void ToledoPlusU2PrintsOnItsBoardPrinter()
        {
            var dll = Driver.Printer("TicketPrinter.TOLEDO_PLUS_U2");
            dll.Set("Line", 1);
            var ticket = new JArray(Ticket.Concat(JArray.Parse($"[{{content:'{Url}',isQRCode:'1'}}]")));
            using (var dev = new DevDir())
            {
                Assert.Null(dll.Call("ConvertModel", ticket));
                Assert.True(dll.Call<bool>("Print", ticket));
                var printed = dev.Read("printer").Split('\n');
                var bmp = printed[5].Substring(printed[5].IndexOf(' ') + 1);
                Assert.Equal(new[] { "T50 Receipt", "T12  ", "T25 Total 12.50", "T12  ", "T12  ", "B250x250 " + bmp, "T12  ", "T25  ", "" }, printed);
                using (var image = new Bitmap(bmp))
                    Assert.Equal(Url, new BarcodeReader().Decode(image)?.Text);
                unlink(bmp);
            }
        }
    }
}
