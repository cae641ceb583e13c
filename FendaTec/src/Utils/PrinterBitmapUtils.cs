/*
 * Builds printable bitmaps with ZXing: Code 128 barcodes with their text drawn underneath, QR
 * codes, and a logo decoded from base64 and resized. GetBarBitmap calls CreateBarcodePicture once
 * to get the barcode's natural width, and calls it again when its width argument, used as a
 * multiplier, is not 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZXing;
using ZXing.Common;
using ZXing.OneD;
using ZXing.QrCode;
using ZXing.Rendering;

namespace FendaTec.Utils
{
    class PrinterBitmapUtils
    {
        public System.Drawing.Bitmap GetBarBitmap(string text, int width, int height, Font font)
        {
            // ZXing widens the image to at least the barcode's own width, so 30 only asks for the
            // narrowest rendering. Width then acts as a multiplier: a 150 px barcode with width 2
            // is redrawn at 300 px.
            Bitmap img = CreateBarcodePicture(text, 30, height);
            if (width != 1)
            {
                img = CreateBarcodePicture(text, img.Width * width, img.Height);
            }
            SolidBrush brush = new SolidBrush(Color.Black);
            StringFormat format= new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment=StringAlignment.Center;
            int strheight = 0;
            using (Graphics g= Graphics.FromImage(img))
            {
                // The text is measured with a layout width of img.Width*width, and img.Width
                // already includes the multiplier, so with width 2 wrapping is judged against
                // twice the final width. The height is rounded up.
                SizeF size = g.MeasureString(text, font, img.Width*width);
                strheight = (int)Math.Ceiling(size.Height);
            }
            // The new image adds a strip strheight pixels tall below the barcode, where the text
            // is drawn centred.
            Bitmap bg = new Bitmap(img.Width, img.Height+strheight);
            using (Graphics g =Graphics.FromImage(bg))
            {
                g.DrawImage(img,0,0);
                g.DrawString(text,font,brush,new RectangleF(0,img.Height,img.Width,strheight),format);
            }
            return bg;
        }

        public Bitmap CreateBarcodePicture(string text, int width, int height)
        {
            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.CODE_128;//条形码种类
            var options = new ZXing.Common.EncodingOptions//设置图片参数
            {
                Width = width,
                Height = height,
                Margin = 2,
                PureBarcode = true
            };
            writer.Options = options;
            return writer.Write(text);//生成条形码图片
        }

        public Bitmap GetQrcode(string text,int width,int height)
        {
            EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8", //设置字符编码格式,解决中文乱码
                Width = width, //设置图片的宽度
                Height = height //设置图片的高度
            };

            var writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            return writer.Write(text);
        }

        public Bitmap GetLogo(string content, int width, int height)
        {
            using (var ms = new MemoryStream(Convert.FromBase64String(content)))
            {

                Image img1 = new Bitmap(ms);
                // The copy is made inside the using because a Bitmap read from a stream needs that
                // stream while it is in use; the returned copy no longer depends on ms. Invalid
                // base64 throws FormatException before this point.
                return new Bitmap(img1, width, height);
            }

        }
    }
}
