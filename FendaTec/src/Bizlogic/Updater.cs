/*
 * Refreshes the HTML front end from zip packages. UpdateH5 uses html5.zip and UpdateOEM uses
 * oem.zip; both are kept under StartupPath\HTML5 and extracted into StartupPath\Html. A local zip
 * whose MD5 matches the expected value is extracted as it is. Otherwise the zip is downloaded
 * again and its MD5 checked before extraction. All of this runs only when RegHelper.ChangeFIPS
 * returns true; otherwise the method returns true and leaves the files alone.
 */
using System;
using System.Windows.Forms;
using System.IO;
using FendaTec.Bizlogic;
using FendaTec.Core;

namespace FendaTec.Bizlogic
{
    class Updater : IHTMLUpdater
    {
        public bool UpdateH5(string md5, string dowloadurl)
        {
            try
            {
                string streamPath = Application.StartupPath;
                string filePath = streamPath + @"\HTML5\html5.zip";
                // An empty zip is created when one is missing, so GetMD5HashFromFile has a file to
                // read on the first run.
                if (!System.IO.Directory.Exists(streamPath + @"\HTML5"))
                {
                    System.IO.Directory.CreateDirectory(streamPath + @"\HTML5");
                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Close();
                    }
                }
                else
                {
                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Close();
                    }
                }
                string update_zip_file_path = streamPath + @"\Html";
                string update_zip_file_http_url = dowloadurl;
                if (RegHelper.ChangeFIPS())
                {
                    string md5Str = FileHelper.GetMD5HashFromFile(filePath);
                    // md5.Equals is ordinal and case-sensitive, so the expected hash must use the
                    // letter case that GetMD5HashFromFile returns.
                    if (md5.Equals(md5Str))
                    {
                        FileHelper.UnZip(filePath, update_zip_file_path, true);
                    }
                    else if (FileHelper.HttpDownload(update_zip_file_http_url, filePath, null))
                    {
                        // The download replaces the local zip and is hashed again; on a mismatch
                        // false is returned and nothing is extracted.
                        if (md5.Equals(FileHelper.GetMD5HashFromFile(filePath)))
                        {
                            FileHelper.UnZip(filePath, update_zip_file_path, true);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A failed download returns false, and the Html folder is not touched.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a null md5, reaches the caller instead of becoming
                // false.
                throw ex;
            }
        }

        /// <summary>
        /// Follows the same steps as UpdateH5 but uses oem.zip, and extracts into the same Html
        /// folder.
        /// </summary>
        public bool UpdateOEM(string md5, string dowloadurl)
        {
            try
            {
                string streamPath = Application.StartupPath;
                string filePath = streamPath + @"\HTML5\oem.zip";
                if (!System.IO.Directory.Exists(streamPath + @"\HTML5"))
                {
                    System.IO.Directory.CreateDirectory(streamPath + @"\HTML5");
                }
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Close();
                }
                string update_zip_file_path = streamPath + @"\Html";
                string update_zip_file_http_url = dowloadurl;
                if (RegHelper.ChangeFIPS())
                {
                    string md5Str = FileHelper.GetMD5HashFromFile(filePath);
                    if (md5.Equals(md5Str))
                    {
                        FileHelper.UnZip(filePath, update_zip_file_path, true);
                    }
                    else if (FileHelper.HttpDownload(update_zip_file_http_url, filePath, null))
                    {
                        if (md5.Equals(FileHelper.GetMD5HashFromFile(filePath)))
                        {
                            FileHelper.UnZip(filePath, update_zip_file_path, true);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
