/*
 * Converts bitmaps to and from BMP bytes and Base64 text, converts a millimetre length to pixels
 * using screen device capabilities, and scales a bitmap to a target width while keeping its aspect
 * ratio. Every method is static and stands alone, sharing no state with the others.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FendaTec.Utils
{
    public class BitmapUtils
    {
        //------------------------- 私有方法 ------------------------//

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int Index);

        //------------------------- 公有方法 ------------------------//

        /// <summary>
        /// imagesl.image object toByte to
        /// </summary>
        public static byte[] ToByte(Bitmap b)
        {
            // The image is encoded as uncompressed BMP, so the bytes include the BMP header. The
            // stream is disposed after ToArray copies its contents out.
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }

        public static Bitmap Base64StringToImage(string inputStr)
        {
            try {
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(inputStr));
                Bitmap bmp;
                // A GDI+ bitmap loaded from a stream needs that stream to stay open for the
                // bitmap's lifetime. Copying the pixels into a second bitmap lets the stream be
                // closed before the result is returned.
                using (Bitmap tmp = new Bitmap(ms))
                {
                    bmp = new Bitmap(tmp);
                }
                ms.Close();
                return bmp;
            }catch(Exception e) {
                // Text that is not valid Base64, or bytes that are not an image, end up here, so
                // callers get null instead of an exception.
                return null;
            }
        }

        /// <summary>
        /// 图片转base64
        /// </summary>
        public static string ToBase64(Bitmap bmp)
        {
            try
            {
                MemoryStream msm = new MemoryStream();
                // This encodes as JPEG, unlike ToByte, so a round trip through Base64StringToImage
                // is lossy.
                bmp.Save(msm, System.Drawing.Imaging.ImageFormat.Jpeg);//将图片保存到内存流（MemoryStream）中
                byte[] arr = new byte[msm.Length];//建立一个byte字节数组，大小等于内存流的大小
                msm.Position = 0;//重置流的位置，防止MemoryStream的报错信息：阻止无法读取关闭的流的可能
                msm.Read(arr, 0, (int)msm.Length);//将内存流读取到数组中
                msm.Close();//关闭内存流
                string x = Convert.ToBase64String(arr);//将byte数组转成base64格式
                return x;
            }
            catch (Exception e)
            {
                
                // Any encoding failure, including a null bitmap, returns an empty string.
                return "";
            }
        }
        /// <summary>
        /// 毫米转像素
        /// </summary>
        public static  double MillimetersToPixelsWidth(double length)
        {
            //宽度转换为像素
            Panel p = new Panel();
            Graphics g = Graphics.FromHwnd(p.Handle);
            IntPtr hDC = g.GetHdc();
            // Two device-capability values are read from the screen device context of a temporary
            // panel. The result is the index-8 value divided by the index-4 value, times length:
            // for example, 1920 / 480 × 10 = 40.
            int logpixelsx = GetDeviceCaps(hDC, 4);
            int horzres = GetDeviceCaps(hDC, 8);//绘图区域宽度
            g.ReleaseHdc(hDC);

            double width = (double)horzres / (double)logpixelsx * length;
            return width;
        }
        /// <summary>
        /// 修改高度和宽度
        /// </summary>
        public static Bitmap ZoomImage(Bitmap bitmap, int destWidth)
        {
            try
            {
                System.Drawing.Image sourImage = bitmap;
                int width = 0, height = 0;
                //按比例缩放           
                //获取图像尺寸
                int w = sourImage.Width;
                int h = sourImage.Height;

                width = destWidth;
                // Integer arithmetic keeps the aspect ratio and drops any fraction: a 400×300
                // source scaled to destWidth 200 gives 200×150.
                height = destWidth * h / w;

                Bitmap destBitmap = new Bitmap(width , height);
                Graphics g = Graphics.FromImage(destBitmap);//创建1个用于绘图的Graphics。
                g.Clear(System.Drawing.Color.Transparent);//设置画布的描绘色为透明
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality; //设置高质量合成
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality; //设置高质量,低速度呈现平滑程度
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;//高质量双三次插值

                //在指定位置并且按指定大小绘制原图片的指定部分
                System.Drawing.Rectangle rectangle = new Rectangle(0, 0, width, height);
                var encoderParams = new EncoderParameters();
                long[] quality = new long[1];
                quality[0] = 100;
                EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                encoderParams.Param[0] = encoderParam;
             
                g.DrawImage(sourImage, rectangle, 0, 0, sourImage.Width, sourImage.Height, GraphicsUnit.Pixel);
                g.Dispose();

                // The caller's bitmap is disposed on success, so the caller must not use it after
                // this method returns.
                sourImage.Dispose();
                return destBitmap;
            }
            catch
            {
                // On failure, such as a zero source width or a destWidth of 0, the input bitmap is
                // returned instead of a scaled copy.
                return bitmap;
            }
        }
    }
}
