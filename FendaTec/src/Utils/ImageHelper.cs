/*
 * Loads images from the web or from disk and returns their bytes as Base64 text, logging and
 * returning "" on any failure. The two URL methods download through UrlToImage and re-encode the
 * bitmap in a format chosen from the URL's extension. GetUrlBase64 can also keep a copy under the
 * application's Resources folder. LocalUrlByBase64 returns a file's bytes unchanged after checking
 * that they decode as an image.
 */
using System;
using System.IO;
using FendaTec.Manager;

namespace FendaTec.Utils
{
    class ImageHelper
    {
        /// <summary>
        /// Joined by plain concatenation to the path passed to GetUrlBase64, so that path is
        /// appended exactly as given.
        /// </summary>
        private static string urlprefix = "http://images.example/";
        public static string GetUrlBase64(string url,int printerModelType=0)
        {
            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    return "";
                }
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(UrlToImage(urlprefix + url));

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                // The lowercased text after the last '.' picks the format. Unknown extensions fall
                // back to JPEG, and so do URLs with no dot, where the whole URL is taken as the
                // extension.
                string s = url.Substring(url.LastIndexOf('.') + 1, url.Length - url.LastIndexOf('.') - 1).ToLower();
                System.Drawing.Imaging.ImageFormat f = s == "png" ? System.Drawing.Imaging.ImageFormat.Png :
                    (s == "jpg" || s == "jpeg") ? System.Drawing.Imaging.ImageFormat.Jpeg :
                    (s == "bmp") ? System.Drawing.Imaging.ImageFormat.Bmp :
                    (s == "gif") ? System.Drawing.Imaging.ImageFormat.Gif :
                    System.Drawing.Imaging.ImageFormat.Jpeg;
                bmp.Save(ms, f);

                // printerModelType 1 also saves the bitmap to
                // StartupPath/Resources/<shopcode>/<url with '/' replaced by '_'>. If that save
                // throws, the catch returns "" even though encoding had already succeeded.
                if (printerModelType == 1)
                {
                    String imagepath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Resources", LoginUserManager.Instance.UserEntity.shopcode ?? "", url.Replace("/", "_")??"");
                    bmp.Save(imagepath);
                }

                // Rewinds and copies the whole encoded stream into the array that becomes the
                // Base64 text.
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();

                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetUrlBase64", ex);
                return "";
            }
        }

        private static System.Drawing.Image UrlToImage(string url)
        {
            System.Net.WebClient client = new System.Net.WebClient();
            byte[] b = client.DownloadData(url);
            using (var ms = new System.IO.MemoryStream(b))
            {
                System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
                // Copying into a new Bitmap lets the image outlive the MemoryStream closed by the
                // using block; an Image read straight from a stream needs that stream to stay
                // open.
                return new System.Drawing.Bitmap(image);
            }
        }

        /// <summary>
        /// Works like GetUrlBase64, but takes a full URL with no prefix and never saves a local
        /// copy.
        /// </summary>
        public static string GetUrlBase64ByUrl(string url)
        {
            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    return "";
                }
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(UrlToImage(url));

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                string s = url.Substring(url.LastIndexOf('.') + 1, url.Length - url.LastIndexOf('.') - 1).ToLower();
                System.Drawing.Imaging.ImageFormat f = s == "png" ? System.Drawing.Imaging.ImageFormat.Png :
                    (s == "jpg" || s == "jpeg") ? System.Drawing.Imaging.ImageFormat.Jpeg :
                    (s == "bmp") ? System.Drawing.Imaging.ImageFormat.Bmp :
                    (s == "gif") ? System.Drawing.Imaging.ImageFormat.Gif :
                    System.Drawing.Imaging.ImageFormat.Jpeg;
                bmp.Save(ms, f);

                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetUrlBase64", ex);
                return "";
            }
        }

        public static string LocalUrlByBase64(string url)
        {
            try
            {
                if (String.IsNullOrEmpty(url))
                {
                    return "";
                }
                System.IO.FileStream fs = System.IO.File.OpenRead(url);
                int filesize = 0;
                filesize = (int)fs.Length; //get total bytes in file 
                Byte[] data = new Byte[filesize];  //Fill buffer
                fs.Read(data, 0, filesize);
                fs.Position = 0;
                // This decode only validates the file: a non-image throws, and the catch returns
                // "". The Base64 text is made from the raw file bytes, not a re-encoded image.
                System.Drawing.Image.FromStream(fs);

                fs.Close();
                return Convert.ToBase64String(data);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetUrlBase64", ex);
                return "";
            }
        }
    }
}
