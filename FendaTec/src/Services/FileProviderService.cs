/*
 * Lets the user pick one image file through a Windows file dialog and returns its name and
 * Base64-encoded content. GetBase64FromDisk runs the dialog on a separate STA thread and blocks on
 * an AutoResetEvent until that thread finishes. It then returns the ServiceResult the thread
 * filled in. ImageToBase64 loads the file as a Bitmap, re-encodes it in a format picked from the
 * extension and Base64-encodes the bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getbase64")]
    class FileProviderService
    {
        [ServiceMethodExecuter]
        public ServiceResult GetBase64FromDisk()
        {
            ServiceResult serviceResult = new ServiceResult();
            string fileBase64="";
            // The event is signalled after the try/catch, so the waiting caller resumes whether
            // the dialog succeeds, is cancelled or throws.
            using (var autoreset = new System.Threading.AutoResetEvent(false))
            {
                var t = new System.Threading.Thread(delegate ()
                {
                    try
                    {
                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
                        {
                            openFileDialog.Multiselect = false;
                            openFileDialog.Title = "请选择需要上传的图片";
                            openFileDialog.Filter = "All Image Files|*.bmp;*.ico;*.gif;*.jpeg;*.jpg;*.png;*.tif;*.tiff" +
                                "|Windows Bitmap(*.bmp)|*.bmp" +
                                "|Windows Icon(*.ico)|*.ico" +
                                "|Graphics Interchange Format (*.gif)|(*.gif)" +
                                "|JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg" +
                                "|Portable Network Graphics (*.png)|*.png" +
                                "|Tag Image File Format (*.tif)|*.tif;*.tiff";

                            // The dialog opens in a Downloads folder under the application's
                            // startup directory.
                            openFileDialog.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\Downloads";

                            // Cancelling sets IsSuccess false; an OK with an empty or missing path
                            // leaves the result as constructed, with no message or data.
                            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Add files from file dialog
                                var filename = openFileDialog.FileName;
                                if (!string.IsNullOrEmpty(filename))
                                {
                                    if (System.IO.File.Exists(filename))
                                    {
                                        var fileInfo = new FileInfo(filename);

                                        fileBase64 = ImageToBase64(filename);
                                        serviceResult.IsSuccess = true;
                                        serviceResult.ErrorMessge = "上传成功";
                                        serviceResult.Data = new { fileName = System.IO.Path.GetFileName(filename), fileBase64 = fileBase64 };
                                    }
                                }
                            }
                            else
                            {
                                serviceResult.IsSuccess = false;
                                serviceResult.ErrorMessge = "图片未上传";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        serviceResult.IsSuccess = false;
                        serviceResult.ErrorMessge = "未知错误";
                    }
                    autoreset.Set();

                });
                // OpenFileDialog needs a single-threaded apartment, which is why the dialog runs
                // on its own thread set to STA before it starts.
                t.TrySetApartmentState(System.Threading.ApartmentState.STA);
                t.Start();
                autoreset.WaitOne();

        }
            return serviceResult;
        }
        public string ImageToBase64(string fileFullName)
        {
            try
            {

                using (var bmpImage = new Bitmap(fileFullName))
                {
                var ms = new MemoryStream();
                // Takes the text after the last dot, lowercased: "photo.PNG" gives "png"; a name
                // with no dot gives the whole name, which matches no format and falls back to
                // JPEG.
                var fileExtendName = fileFullName.Substring(fileFullName.LastIndexOf('.') + 1, fileFullName.Length - fileFullName.LastIndexOf('.') - 1).ToLower();
                //支持png,jpg,jpeg,bmp,gif 
                var imageFormat = fileExtendName == "png" ? System.Drawing.Imaging.ImageFormat.Png :
                    fileExtendName == "jpg" || fileExtendName == "jpeg" ? System.Drawing.Imaging.ImageFormat.Jpeg :
                    fileExtendName == "bmp" ? System.Drawing.Imaging.ImageFormat.Bmp :
                    fileExtendName == "gif" ? System.Drawing.Imaging.ImageFormat.Gif :
                    System.Drawing.Imaging.ImageFormat.Jpeg;
                bmpImage.Save(ms, imageFormat);

                // The stream is rewound to the start before its full length is copied into the
                // array for Base64 conversion.
                byte[] data = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(data, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(data);
                }
            }
            catch (Exception ex)
            {
                // Any failure to load or encode the image yields null instead of an exception.
                return null;
            }
        }
    }
}
