using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Rendering;

namespace FendaTec.Utils
{
    /// <summary>
    /// 条码与二维码图片(ZXing)
    /// </summary>
    public static class BarcodeHelper
    {
        /// <summary>
        /// 生成二维码图片,UTF-8编码,宽高为像素
        /// </summary>
        public static Bitmap Generate1(string text, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions
                {
                    DisableECI = true,
                    CharacterSet = "UTF-8",
                    Width = width,
                    Height = height
                }
            };
            return writer.Write(text);
        }

        /// <summary>
        /// 生成CODE128条码图片;isPrintText为true时用font在条码下方写出内容。
        /// 宽度小于条码所需最小宽度时按最小宽度生成
        /// </summary>
        public static Bitmap CreateBarcodePicture(string text, int width, int height, Font font, bool isPrintText)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 2,
                    PureBarcode = !isPrintText
                },
                Renderer = new BitmapRenderer { TextFont = font }
            };
            return writer.Write(text);
        }
    }
}
