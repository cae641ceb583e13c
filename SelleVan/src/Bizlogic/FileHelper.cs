/*
 * Helpers for the H5 package: a lowercase MD5 fingerprint of a file, a ZIP extractor that skips
 * entries resolving outside the target folder, and an HTTP download to a fixed path. HTMLUpdater
 * uses them in the order hash, download, hash, unzip. Failures in hashing and downloading surface
 * as a plain Exception that carries only the inner message.
 */
using System;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace SelleVan.Bizlogic
{
    public class FileHelper
    {
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the hash be taken while another handle still has the
                // file open for writing.
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so a 16-byte MD5 gives a
                    // 32-character string; callers that compare with Equals need the expected hash
                    // in lowercase too.
                    sb.Append(retVal[i].ToString("x2"));
                }


                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        public static void UnZip(string ZipFile, string TargetDirectory, bool OverWrite = true)
        {
            if (!Directory.Exists(TargetDirectory))
                //如果目标目录不存在，则抛出异常
                throw new FileNotFoundException("指定的目录: " + TargetDirectory + " 不存在!");

            //设置当前目录
            if (!TargetDirectory.EndsWith("\\"))
                TargetDirectory = TargetDirectory + "\\";

            string baseFullPath = Path.GetFullPath(TargetDirectory);


            using (ZipInputStream s = new ZipInputStream(File.OpenRead(ZipFile)))
            {

                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = "";
                    string pathToZip = "";
                    pathToZip = theEntry.Name;

                    // For an entry "css/site.css" this gives directoryName "css\" and fileName
                    // "site.css"; a folder entry "img/" gives an empty fileName, so only its
                    // folder is created.
                    if (pathToZip != "")
                        directoryName = Path.GetDirectoryName(pathToZip) + "\\";

                    string fileName = Path.GetFileName(pathToZip);

                    string fullDirectory = Path.GetFullPath(TargetDirectory + directoryName);
                    string fullFile = Path.GetFullPath(TargetDirectory + directoryName + fileName);
                    // An entry such as "..\a.txt" resolves above the target folder and is skipped
                    // rather than written.
                    if (!IsInsideDirectory(baseFullPath, fullDirectory) || !IsInsideDirectory(baseFullPath, fullFile))
                        continue;

                    Directory.CreateDirectory(TargetDirectory + directoryName);

                    if (fileName != "")
                    {
                        // An existing file is replaced only when OverWrite is true; otherwise the
                        // entry is left unread and the loop moves on to the next entry.
                        if ((File.Exists(TargetDirectory + directoryName + fileName) && OverWrite) ||
                             (!File.Exists(TargetDirectory + directoryName + fileName)))
                        {
                            using (FileStream streamWriter = File.Create(TargetDirectory + directoryName + fileName))
                            {

                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // ZipInputStream.Read returns 0 at the end of the current
                                    // entry, not of the whole archive, so each file receives only
                                    // its own bytes.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                streamWriter.Close();
                            }
                        }
                    }
                }

                s.Close();
            }
        }

        private static bool IsInsideDirectory(string baseFullPath, string fullPath)
        {
            // Both paths get a trailing backslash so that a sibling such as C:\Html2\a does not
            // pass as inside C:\Html\; the match ignores case, as Windows paths do.
            string normalizedBase = baseFullPath.EndsWith("\\") ? baseFullPath : baseFullPath + "\\";
            string normalizedPath = fullPath.EndsWith("\\") ? fullPath : fullPath + "\\";
            return normalizedPath.StartsWith(normalizedBase, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HttpDownload(string url, string path)
        {
            string tempPath = Path.GetDirectoryName(path);
            Directory.CreateDirectory(tempPath); //创建临时文件目录
            // tempFile resolves to the same location as path, so any earlier file there is deleted
            // before the download starts.
            string tempFile = tempPath + "\\" + Path.GetFileName(path); //临时文件
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);    //存在则删除
            }
            try
            {
                // Append mode starts on an empty file because it was just deleted; the body is
                // copied in 1 KB chunks until the stream ends.
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    using (Stream ns = (request.GetResponse() as HttpWebResponse).GetResponseStream())
                    {
                        byte[] nbytes = new byte[1024];
                        int nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                        while (nReadSize > 0)
                        {
                            fs.Write(nbytes, 0, nReadSize);
                            nReadSize = ns.Read(nbytes, 0, nbytes.Length);

                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is rethrown, so the method never returns false.
                throw new Exception("HttpDownload() fail,error:" + ex.Message);
            }
        }
    }
}
