using System.Drawing;
using System.Drawing.Imaging;
using FileInfo = System.IO.FileInfo;

namespace FendaTec.Utils
{
    public static class ImageUtils
    {
        /// <summary>
        /// 图片的缩放方法
        /// </summary>
        /// <param name="bitmap">图片</param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Bitmap ScaleToSize(this Bitmap bitmap, int width, int height)
        {
            // The result is a new bitmap that the caller must dispose; the source is left
            // unchanged. A width or height of 0 or less makes the Bitmap constructor throw
            // ArgumentException.
            Bitmap bitmap2 = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap2))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(bitmap, 0, 0, width, height);
            }

            return bitmap2;
        }
        /// <summary>
        /// 缩小图片的尺寸
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static Bitmap ShrinkSize(this Bitmap bitmap)
        {
            // Halves both sides: 200x100 becomes 100x50. A side of 1 gives 0 and throws.
            return bitmap.ScaleToSize(bitmap.Size.Width / 2, bitmap.Size.Height / 2);
        }
        /// <summary>
        /// 放大图片的尺寸
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static Bitmap EnlargeSize(this Bitmap bitmap)
        {
            // Doubles both sides: 200x100 becomes 400x200.
            return bitmap.ScaleToSize(bitmap.Size.Width * 2, bitmap.Size.Height * 2);
        }
    }
}
