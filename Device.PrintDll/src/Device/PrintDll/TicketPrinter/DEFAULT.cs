/*
 * Turns a list of ticket elements into one ESC/POS byte stream for a receipt printer. ConvertModel
 * walks the elements and, for each one, emits an alignment command followed by either text with
 * bold and size settings or a raster image. Raster images are built by PrintLogo, PrintImg or
 * PrintQrcode, and all three end in PrintPic. PrintPic compares each pixel with the image's own
 * mean grey from GetAvgcolor and packs the image into 24-dot columns; ZoomImage can shrink the
 * bitmap first. Line, Beep and CutOrder are read only after all elements, to add trailing feeds, a
 * beep and a cut.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Device.PrintDll.Models;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using System.Diagnostics;

namespace Device.PrintDll.TicketPrinter
{
    /// <summary>
    /// 改用自带ZXING.NET dll , 不加在依赖文档中
    /// 
    /// </summary>
    public class DEFAULT
    {
         /// <summary>
         /// Appended once at the end of a ticket, and only when Beep equals 1; it is protected, so
         /// subclasses can replace the bytes.
         /// </summary>
         protected byte[] BeepOrder = new byte[] { (byte)0x1B, (byte)0x42, (byte)2, (byte)1 };
        /// <summary>
        /// Raw bytes appended after the trailing feeds and the beep; when null, no cut bytes are
        /// sent.
        /// </summary>
        public byte[] CutOrder { get; set; }
        /// <summary>
        /// 1 is beep
        /// </summary>
        public int Beep { get; set; }
        /// <summary>
        /// 换行
        /// </summary>
        public int Line { get; set; }
        /// <summary>
        /// 预处理
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual byte[] ConvertModel(dynamic obj)
        {
            // obj is used dynamically, so ToObject is resolved at run time; an object without it,
            // or data that doesn't fit the list shape, fails here before any bytes exist.
            List<TicketModelEntity> list = obj.ToObject<List<TicketModelEntity>>();
            // Every ticket starts with ESC @, which puts the printer back into its default state.
            var Bytestr = new List<byte> { (byte)0x1B, (byte)0x40 };
            // Each return below leaves only the lambda for the current element; ForEach goes on
            // with the next element.
            list.ForEach(i =>
            {
                // An empty layout becomes "0". The digit is appended to the hex text, so layout
                // "1" yields the bytes 1B 61 31, which is ESC a with that value.
                var layout = string.IsNullOrEmpty(i.layout) ? "0" : i.layout;
                Bytestr.AddRange(HexStringUtils.HexStringToByte("1B613" + layout));
                // The element is tested as a logo first, then as an image, then as a QR code, then
                // as text, so an element flagged as both logo and image prints only as a logo.
                if (!string.IsNullOrEmpty(i.isLogo) && i.isLogo == "1")
                {
                    Bytestr.AddRange(PrintLogo(i.content, i.widthLevel, i.heightLevel, i.isZoom));
                    // PrintPic sets line spacing to 0; this ESC @ restores the defaults so that
                    // the next element is not printed with that spacing.
                    Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(i.isImg) && "1".Equals(i.isImg))
                    {
                        Bytestr.AddRange(PrintImg(i.content, i.widthLevel, i.heightLevel, i.isZoom));
                        Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });
                        return;
                    }
                    else
                    {
                        // Only a null, empty or "0" isQRCode gives text; any other value, not just
                        // "1", takes the QR path.
                        if (string.IsNullOrEmpty(i.isQRCode) || i.isQRCode == "0")
                        {
                            int bold;
                            // A bold value that is not an integer becomes 0; the parsed value is
                            // then cast to a byte, so 256 would become 0.
                            if (!int.TryParse(i.bold, out bold))
                            {
                                bold = 0;
                            }
                            byte boldPar = (byte)bold;
                            // ESC E is sent for every text element, so bold never carries over
                            // from the previous one.
                            Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x45, boldPar });
                            Trace.TraceInformation("print:" + i.content);
                            var h = i.heightLevel;
                            // Width level goes in the high nibble and height level in the low
                            // nibble of the GS ! argument: width 1 and height 1 give 0x11. Levels
                            // above 15 spill into the other nibble or are cut off by the mask.
                            byte a = (byte)(((i.widthLevel << 4) + h) & 0xFF);
                            Bytestr.AddRange(new byte[] { (byte)0x1D, (byte)0x21, a });
                            // Text is encoded with Encoding.Default and gets a line feed, so each
                            // element prints as its own line.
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

                }





            });
            // After all elements come Line extra line feeds, then the beep, then the cut, then a
            // final ESC @.
            for (int a = 0; a < Line; a++)
            {
                Bytestr.AddRange(new byte[] { (byte)0x0A });
            }
            if (Beep == 1) Bytestr.AddRange(BeepOrder);
            if (CutOrder != null) Bytestr.AddRange(CutOrder);
            Bytestr.AddRange(new byte[] { (byte)0x1B, (byte)0x40 });
            return Bytestr.ToArray();
        }
        /// <summary>
        /// 打印图片
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual byte[] PrintImg(string s, int widthLevel, int heightLevel, string isZoom)
        {
            // Empty content gives no bytes, so the element contributes only its alignment command
            // and the reset.
            if (string.IsNullOrEmpty(s))
                return new byte[] { };
            // The stream stays open until PrintPic returns, because GDI+ needs a Bitmap's source
            // stream for the Bitmap's whole life. An invalid Base64 string throws FormatException
            // here.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                // The zoom box is 300 by 300 unless both levels are positive and widthLevel is 1,
                // 2 or 3, which give 200, 300 or 400. heightLevel only gates the choice.
                var zoomWidth = 300;
                var zoomHeight = 300;
                if (widthLevel > 0 && heightLevel > 0)
                {
                    if (widthLevel == 1)
                    {
                        zoomWidth = 200;
                        zoomHeight = 200;
                    }
                    if (widthLevel == 2)
                    {
                        zoomWidth = 300;
                        zoomHeight = 300;
                    }
                    if (widthLevel == 3)
                    {
                        zoomWidth = 400;
                        zoomHeight = 400;
                    }
                }
                Bitmap bmp = new Bitmap(ms);

                // Only "1" applies the box. ZoomImage only shrinks: an 800x400 image at widthLevel
                // 3 becomes 400x200, while a 100x100 image keeps its size.
                if (isZoom == "1")
                {
                    var oldBitmap = ZoomImage(bmp, zoomWidth, zoomHeight);
                    return PrintPic(oldBitmap);
                }
                else
                {
                    return PrintPic(bmp);
                }

            }
        }
        /// <summary>
        /// 打印Logo
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual byte[] PrintLogo(string s, int widthLevel, int heightLevel, string isZoom)
        {
            if (string.IsNullOrEmpty(s))
                return new byte[] { };
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                // Same steps as PrintImg with a smaller box: 150 by default, and 70, 130 or 180
                // for widthLevel 1, 2 or 3.
                var zoomWidth = 150;
                var zoomHeight = 150;
                if (widthLevel > 0 && heightLevel > 0)
                {
                    if (widthLevel == 1)
                    {
                        zoomWidth = 70;
                        zoomHeight = 70;
                    }
                    if (widthLevel == 2)
                    {
                        zoomWidth = 130;
                        zoomHeight = 130;
                    }
                    if (widthLevel == 3)
                    {
                        zoomWidth = 180;
                        zoomHeight = 180;
                    }
                }
                Bitmap bmp = new Bitmap(ms);

                if (isZoom == "1")
                {
                    var oldBitmap = ZoomImage(bmp, zoomWidth, zoomHeight);
                    return PrintPic(oldBitmap);
                }
                else
                {
                    return PrintPic(bmp);
                }
            }
        }
        /// <summary>
        /// 打印二维码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual byte[] PrintQrcode(string s)
        {
            // Builds a 250x250 QR bitmap of s with ZXing.Net, using UTF-8 text and no ECI header.
            // It is then rasterised like any other image, with no zoom.
            EncodingOptions opt
            = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",

                Width = 250,
                Height = 250,
                GS1Format = true
            };
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = opt
            };
            Bitmap bmp = writer.Write(s);
            return PrintPic(bmp);
        }
        /// <summary>
        /// 打印图片
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public virtual byte[] PrintPic(Bitmap bmp)
        {
            List<Byte> Data = new List<Byte>();

            Byte[] xl = new Byte[] { 0x1B, 0x33, 0x00 };//行间距设置为0 
            Data.AddRange(xl);

            // xl is reused as the three-byte buffer for one 24-dot column; it must start at zero
            // because bits are added with +=.
            xl[0] = 0x00; xl[1] = 0x00; xl[2] = 0x00;//缓冲变量

            Byte[] hd = new Byte[] { 0x1B, 0x2A, 0x00, 0x00, 0x00 };

            // The image header is ESC * with mode 33, followed by the width as two bytes, low byte
            // first: a 384-pixel-wide image gives 128 and 1.
            hd[2] = 33;
            hd[3] = (Byte)(bmp.Width % 256);//打印点矩阵数是8的倍数,取模计算
            hd[4] = (Byte)(bmp.Width / 256);//取整计算

            //算法是是密点为1,后转换为16进制字符  

            var minavga = GetAvgcolor(bmp);
            // The loop makes one band per 24 pixel rows, plus one more. A 250-high image gives 11
            // bands, the last covering rows 240 to 249 with the rest left blank; a 240-high image
            // also gives 11 bands, with the last one all blank.
            for (int j = 0; j < bmp.Height / 24 + 1; j++) //行数  
            {
                Data.AddRange(hd); //添加打印图片指令  
                for (int i = 0; i < bmp.Width; i++)     //列数  
                {
                    for (int k = 0; k < 24; k++)   //一列的数据  
                    {
                        if ((j * 24 + k) < bmp.Height)//小于图片的高  
                        {
                            // The grey value is the weighted R, G and B sum divided by 3, so white
                            // is 85. A dot is set when this value is below the mean from
                            // GetAvgcolor, so a single-colour image prints no dots.
                            var mycolor = bmp.GetPixel(i, j * 24 + k);//获得图片的颜色  
                                                                      //计算像素的灰度值，利用平均值法求得256级灰度值： Gray=（R+G+B）/3  
                            if (((int)((0.299 * mycolor.R) + (0.587 * mycolor.G) + (0.114 * mycolor.B)) / 3 & 0xff) < minavga)
                            {
                                // Row k of the band sets bit 7 - k%8 of byte k/8: k = 0 gives 0x80
                                // in the first byte and k = 9 gives 0x40 in the second, so the top
                                // pixel is the high bit.
                                xl[k / 8] += (Byte)(0x80 >> (k % 8));//点阵从高位到低位  
                            }
                        }
                    }
                    // Each column adds 3 bytes, so one band is 5 + 3 × width + 1 bytes, counting
                    // the newline.
                    Data.AddRange(xl);  //添加一列的数据  
                    xl[0] = 0; xl[1] = 0; xl[2] = 0;
                }
                // gb18030 encodes "\n" as the single byte 0x0A, which closes the band.
                Byte[] nextRow = System.Text.Encoding.GetEncoding("gb18030").GetBytes("\n");
                Data.AddRange(nextRow);//打印完一行后换行  
            }
            return Data.ToArray();//将List转成实际的数组并返回  
        }
        #region  

        /// <summary>
        /// Returns the integer mean of the same grey value PrintPic computes. The band loops visit
        /// every pixel exactly once.
        /// </summary>
        internal int GetAvgcolor(Bitmap bmp)
        {
            var colorList = new List<int>();
            for (int j = 0; j < bmp.Height / 24 + 1; j++) //行数  
            {
                for (int i = 0; i < bmp.Width; i++)     //列数  
                {
                    for (int k = 0; k < 24; k++)   //一列的数据  
                    {
                        if ((j * 24 + k) < bmp.Height)//小于图片的高  
                        {
                            var mycolor = bmp.GetPixel(i, j * 24 + k);//获得图片的颜色  
                                                                      //计算像素的灰度值，利用平均值法求得256级灰度值： Gray=（R+G+B）/3  
                            int grayScale = (int)((mycolor.R * 0.299) + (mycolor.G * 0.587) + (mycolor.B * 0.114)) / 3;
                            colorList.Add(grayScale);
                        }
                    }
                }
            }
            // Integer division: pixels with grey 10 and 85 give 47.
            return colorList.Sum() / colorList.Count;
        }
        #endregion
        /// <summary>
        /// Fits the bitmap inside the box while keeping its aspect ratio, and only shrinks it;
        /// callers always pass a square box.
        /// </summary>
        private Bitmap ZoomImage(Bitmap bitmap, int destHeight, int destWidth)
        {
            try
            {
                System.Drawing.Image sourImage = bitmap;
                int width = 0, height = 0;
                //按比例缩放            
                int sourWidth = sourImage.Width;
                int sourHeight = sourImage.Height;
                if (sourHeight > destHeight || sourWidth > destWidth)
                {
                    // Compares aspect ratios by cross-multiplying instead of dividing: 600x300
                    // into 200x200 gives 120000 > 60000, so the width becomes 200 and the height
                    // 100.
                    if ((sourWidth * destHeight) > (sourHeight * destWidth))
                    {
                        width = destWidth;
                        height = (destWidth * sourHeight) / sourWidth;
                    }
                    else
                    {
                        height = destHeight;
                        width = (sourWidth * destHeight) / sourHeight;
                    }
                }
                else
                {
                    width = sourWidth;
                    height = sourHeight;
                }
                // Returns a new resized Bitmap even when the size is unchanged; any exception
                // returns the original bitmap instead.
                var bit = new Bitmap(bitmap, width, height);
                return bit;
            }
            catch
            {

            }
            return bitmap;

        }
    }
}
