/*
 * Prints a ticket through a native library loaded from a fixed path, instead of building ESC/POS
 * bytes. ConvertModel must run first: it sets imgPath, creates the folder and deletes BMP files
 * left from earlier tickets. Print then walks the elements. Logos, images and QR codes are saved
 * as BMP files whose paths go to PrintBitmapFileWithAlign, text goes to PrintText with a font
 * size, and BeginPrint is called after each element. The padding helpers measure width by counting
 * characters above U+00FF as two columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Device.PrintDll.Models;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
namespace Device.PrintDll.TicketPrinter
{
    public class TOLEDO_PLUS_U2
    {
        /// <summary>
        /// All four imports load this absolute path using the cdecl convention; if the file is
        /// absent, the first call throws DllNotFoundException.
        /// </summary>
        const string dllName = "C:\\iSmartSystem\\pos_ad_dll.dll";
        /// <summary>
        /// StringBuilder arguments are marshalled as in/out buffers. No CharSet is set, so
        /// DllImport uses ANSI and text reaches the library in the system ANSI code page.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int PrintText(
            StringBuilder str,
            int FontSize

            );
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int BeginPrint(
         int PrintType
         );


        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int PrintBitmapFileWithAlign(
            StringBuilder BmpFileName,
            int angle,
            int align
        );
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int PrintBitmapFile(
            StringBuilder BmpFileName,
            int LabelAngle
        );
        /// <summary>
        /// 换行
        /// </summary>
        public int Line { get; set; }
        /// <summary>
        /// 预处理
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public byte[] ConvertModel(object obj)
        {

            // imgPath is set only here. If Print runs before ConvertModel, images are saved as
            // "\\" plus a GUID name, which is the root of the current drive.
            imgPath = AppDomain.CurrentDomain.BaseDirectory + "Library\\TOLEDO\\PrintPic";
            if (!Directory.Exists(imgPath))
            {
                Directory.CreateDirectory(imgPath);
            }
            // The BMP files of earlier tickets are removed before this ticket writes its own, so
            // the folder does not grow; a file still in use is left for a later ticket.
            foreach (var file in Directory.GetFiles(imgPath, "*.bmp"))
            {
                DeleteTempFile(file);
            }

            // No byte stream is built for this printer; output goes through Print instead.
            return null;
        }



        /// <summary>
        /// Returns true once every element and trailing feed has been sent. The native return codes
        /// are not read, and exceptions such as an invalid Base64 string propagate to the caller.
        /// </summary>
        public bool Print(dynamic obj)
        {
            List<TicketModelEntity> list = obj.ToObject<List<TicketModelEntity>>();

            list.ForEach(i =>
            {
                // Elements are tested in the same order as in DEFAULT: logo, image, QR code, then
                // text.
                if (!string.IsNullOrEmpty(i.isLogo) && i.isLogo == "1")
                {
                    // Each picture gets a blank line of size 12 before and after it, and
                    // BeginPrint(0) follows every element, not just the last one.
                    PrintText(new StringBuilder(" \r\n"), 12);
                    // Empty content makes PrintLogo return "", and that empty path is still passed
                    // to the library.
                    PrintBitmapFileWithAlign(new StringBuilder(PrintLogo(i.content, i.widthLevel, i.heightLevel, i.isZoom)), 0, 0);
                    PrintText(new StringBuilder(" \r\n"), 12);
                    BeginPrint(0);
                    return;
                }
                else
                {
                    if (!string.IsNullOrEmpty(i.isImg) && "1".Equals(i.isImg))
                    {
                        PrintText(new StringBuilder(" \r\n"), 12);
                        PrintBitmapFileWithAlign(new StringBuilder(PrintImg(i.content, i.widthLevel, i.heightLevel, i.isZoom)), 0, 0);
                        PrintText(new StringBuilder(" \r\n"), 12);
                        BeginPrint(0);
                        return;
                    }
                    else
                    {
                        // Unlike DEFAULT, only "1" selects a QR code; any other value prints text.
                        if (!string.IsNullOrEmpty(i.isQRCode) && "1".Equals(i.isQRCode))
                        {
                            PrintText(new StringBuilder(" \r\n"), 12);
                            PrintBitmapFileWithAlign(new StringBuilder(PrintQrcode(i.content)), 0, 0);
                            PrintText(new StringBuilder(" \r\n"), 12);
                            BeginPrint(0);
                            return;
                        }
                        else
                        {
                            // Font size is 25 by default. When both levels are positive,
                            // widthLevel 1 gives 50 and widthLevel 2 gives 72; other values keep
                            // 25.
                            var heightLevel = 25;
                            var content = i.content;
                            if (i.widthLevel > 0 && i.heightLevel > 0)
                            {
                                if (i.widthLevel == 1)
                                {

                                    heightLevel = 50;

                                }
                                if (i.widthLevel == 2)
                                {
                                    heightLevel = 72;
                                }
                            }
                            // Content gets no newline of its own; the " \r\n" text sent after it
                            // supplies one.
                            PrintText(new StringBuilder(content), heightLevel);
                            PrintText(new StringBuilder(" \r\n"), 12);
                            BeginPrint(0);
                            return;
                        }

                    }

                }

            });
            // Each trailing feed is a blank line of size 25, followed by its own BeginPrint(0).
            for (int a = 0; a < Line; a++)
            {
                PrintText(new StringBuilder(" \r\n"), 25);
                BeginPrint(0);
            }

            return true;
        }
        /// <summary>
        /// 打印图片
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string PrintImg(string s, int widthLevel, int heightLevel, string isZoom)
        {
            // Returns a file path, not bytes; empty content returns "" and saves nothing.
            if (string.IsNullOrEmpty(s))
                return "";
            //暂时存放位置
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                // The box sizes match DEFAULT.PrintImg: 300 by default, and 200, 300 or 400 for
                // widthLevel 1 to 3 when both levels are positive.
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
                // A fresh GUID file name each call, so saved files never collide. Nothing here
                // deletes them; ConvertModel removes them before the next ticket.
                var imgPathS = imgPath + "\\" + Guid.NewGuid().ToString() + ".bmp";
                // The Bitmap is read while the stream is open and is saved inside the using block,
                // since GDI+ needs the source stream until then.
                Bitmap bmp = new Bitmap(ms);
                if (isZoom == "1")
                {
                    var oldBitmap = ZoomImage(bmp, zoomWidth, zoomHeight);
                    oldBitmap.Save(imgPathS, ImageFormat.Bmp);
                    return imgPathS;
                }
                else
                {
                    bmp.Save(imgPathS, ImageFormat.Bmp);
                    return imgPathS;
                }

            }
        }
        /// <summary>
        /// 打印二维码
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string PrintQrcode(string s)
        {
            // Uses the same ZXing settings as DEFAULT.PrintQrcode; the 250x250 bitmap is saved as
            // a BMP under a new GUID name.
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
            var imgPathS = imgPath + "\\" + Guid.NewGuid().ToString() + ".bmp";
            bmp.Save(imgPathS, ImageFormat.Bmp);
            return imgPathS;
        }
        /// <summary>
        /// 打印Logo
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string PrintLogo(string s, int widthLevel, int heightLevel, string isZoom)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                // The logo box is 150 by default, and 70, 130 or 180 for widthLevel 1 to 3 when
                // both levels are positive.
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
                var imgPathS = imgPath + "\\" + Guid.NewGuid().ToString() + ".bmp";
                Bitmap bmp = new Bitmap(ms);
                if (isZoom == "1")
                {
                    var oldBitmap = ZoomImage(bmp, zoomWidth, zoomHeight);
                    oldBitmap.Save(imgPathS, ImageFormat.Bmp);
                    return imgPathS;
                }
                else
                {
                    bmp.Save(imgPathS, ImageFormat.Bmp);
                    return imgPathS;
                }
            }
        }

        /// <summary>
        /// The same aspect-preserving shrink as DEFAULT.ZoomImage: a 300x150 logo in a 130 box
        /// becomes 130x65. On any exception, the original bitmap is returned.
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
                var bit = new Bitmap(bitmap, width, height);
                return bit;
            }
            catch
            {

            }
            return bitmap;
        }
        /// <summary>
        /// Starts empty; ConvertModel sets it to the Library\TOLEDO\PrintPic folder under the
        /// application base directory.
        /// </summary>
        private string imgPath = "";
        /// <summary>
        /// Only IOException and UnauthorizedAccessException are swallowed; any other exception from
        /// File.Delete reaches ConvertModel.
        /// </summary>
        private void DeleteTempFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
        /// <summary>
        /// Pads the text so that it ends at length plus half its width, rounded up: "AB" with
        /// length 16 gives a total of 17 columns, 15 spaces followed by AB.
        /// </summary>
        private string PrintCenter(string input, int length, char paddingChar = ' ')
        {
            int outputLngth = Convert.ToInt32(Math.Ceiling(GetLength(input) / 2.0));
            return PadLeft(input, length + outputLngth, ' ');
        }
        /// <summary>
        /// Pads to a display width in which characters above U+00FF count as two: "价格" (width 4)
        /// with length 10 gets a total of 10 - 4 + 2 = 8 characters, six of them spaces. If that
        /// total is negative, PadLeft throws.
        /// </summary>
        public string PadLeft(string input, int length, char paddingChar = ' ')
        {
            int s = GetLength(input);
            return input.PadLeft(length - s + input.Length, paddingChar);
        }
        private int GetLength(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException();
            }
            // Each character outside U+0000 to U+00FF becomes "aa", so "价格12" measures 6. Null or
            // empty input throws ArgumentNullException, which also makes the pad and centre
            // helpers throw on empty input.
            return Regex.Replace(input, "[^\x00-\xff]", "aa").Length;
        }
        /// <summary>
        /// Works like PadLeft, but the padding goes after the text.
        /// </summary>
        public string PadRight(string input, int length, char paddingChar = ' ')
        {
            int s = GetLength(input);
            return input.PadRight(length - s + input.Length, paddingChar);
        }
        public string SubString(string str, int length)
        {
            int lengthAdjust = 0;
            for (int i = 0; i < str.Length; i++)
            {
                // Counts CJK unified ideographs (19968 to 40869) and the full-width colon (65306),
                // and cuts one character less for each one. If length plus lengthAdjust is negative or
                // longer than the string, Substring throws.
                if ((str[i] >= 19968 && str[i] <= 40869) || str[i] == 65306)
                {
                    lengthAdjust--;
                }
            }
            // Example: "价格：12" with length 5 has three counted characters, so the result is the
            // first 2 characters, "价格".
            return str.Substring(0, length + lengthAdjust);
        }
    }
}
