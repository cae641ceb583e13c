/*
 * Base class for the ticket resolvers. It holds the device settings they read and update, and
 * converts logos and QR codes into ESC/POS raster bytes. PrintLogo and PrintQrcode each build a
 * Bitmap and pass it to PrintPic. PrintPic sets zero line spacing and then writes the image in
 * 24-dot bands with ESC *. It does not restore the spacing, which is why callers follow each image
 * with ESC @.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FendaTec.Models;
using FendaTec.Utils;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace FendaTec.Device
{
    public abstract class ModelResolver : IModelResolver
    {
        /// <summary>
        /// Set by the caller before Resolver runs. The subclasses read the feed, cut, beep and
        /// order settings from it, and may write a default line-feed count back into it.
        /// </summary>
        public DeviceInstance device;
        public string isprintticket;

        public abstract object Resolver(string json);

        /// <summary>
        /// 小票logo
        /// </summary>
        public byte[] PrintLogo(string s)
        {
            // s must be Base64 image data; invalid Base64 throws FormatException.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
            {
                System.Drawing.Image img = new System.Drawing.Bitmap(ms);
                // The scaled copy is made inside the using block, so it no longer needs the
                // stream. It is always 150 × 150, so the aspect ratio is not kept.
                System.Drawing.Bitmap bitmapLogo = new System.Drawing.Bitmap(img, 150, 150);
                return PrintPic(bitmapLogo);
            }
        }

        public byte[] PrintQrcode(string s)
        {
            EncodingOptions options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 250,
                Height = 250,
                GS1Format = true
            };
            ZXing.BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            // Produces a 250 × 250 QR bitmap of s, with the text encoded as UTF-8.
            System.Drawing.Bitmap map = writer.Write(s);
            return PrintPic(map);
        }

        public byte[] PrintPic(System.Drawing.Bitmap bmp)
        {
            List<byte> bytes = new List<byte>();
            // ESC 3 0 sets line spacing to zero so the bands touch without gaps. The same array is
            // then cleared and reused as the 3-byte column buffer.
            byte[] continueCmd = new byte[] { 0x1b, 0x33, 0x00 };
            bytes.AddRange(continueCmd);
            continueCmd[0] = 0x00;
            continueCmd[1] = 0x00;
            continueCmd[2] = 0x00;


            System.Drawing.Color p;
            byte[] c = new byte[] { 0x1b, 0x2a, 0x00, 0x00, 0x00 };
            c[2] = 33;
            // The width is split into low and high bytes: 250 gives 250, 0 and 300 gives 44, 1.
            c[3] = (byte)(bmp.Width % 256);
            c[4] = (byte)(bmp.Width / 256);


            // Height / 24 + 1 bands are written. A 150-row image gives 7 bands, or 168 rows, with
            // the rows past the image left blank; a height that is an exact multiple of 24 adds
            // one blank band.
            for (int j = 0; j < (bmp.Height / 24 + 1); j++)
            {
                bytes.AddRange(c);
                for (int i = 0; i < bmp.Width; i++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        if ((j * 24 + k) < bmp.Height)
                        {
                            p = bmp.GetPixel(i, j * 24 + k);
                            int r = p.R, g = p.G, b = p.B;
                            int gray = (r + g + b) / 3;
                            if ((gray & 0xff) < 128)
                            {
                                // Row k of a band sets bit 7 − k % 8 of byte k / 8, so the top row
                                // is the most significant bit. A pixel counts as dark when its RGB
                                // average is below 128.
                                continueCmd[k / 8] += (byte)(128 >> (k % 8));
                            }
                        }
                    }
                    bytes.AddRange(continueCmd);
                    continueCmd[0] = 0x00;
                    continueCmd[1] = 0x00;
                    continueCmd[2] = 0x00;
                }
                // The gb18030 encoding of "\n" is the single byte 0x0A, which ends the band.
                byte[] enter = System.Text.Encoding.GetEncoding("gb18030").GetBytes("\n");
                bytes.AddRange(enter);
            }
            return bytes.ToArray();

        }
    }
}
