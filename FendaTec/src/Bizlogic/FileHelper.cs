/*
 * Static file helpers: MD5 of a file, ZIP extraction, HTTP download, packing logs and databases
 * into a ZIP, and free space on the program's drive. The two unzip methods read entries in order
 * from a SharpZipLib stream, skip any entry whose path resolves outside the target folder, and
 * copy each file in 2048-byte blocks. The two packing methods copy files into the folder of the
 * output ZIP path, collect the paths, and hand them to ZipHelper.ZipFile, returning false on any
 * exception after logging it. HttpDownload reports progress through an optional callback and turns
 * failures into false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using FendaTec.Common;

namespace FendaTec.Bizlogic
{
    public class FileHelper
    {
        /// <summary>
        /// 计算文件的 MD5 值
        /// </summary>
        /// <param name=”fileName”>文件的绝对路径</param>
        /// <returns>MD5 值</returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the hash read a file another process still has open for
                // writing.
                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so the MD5 string is 32
                    // characters.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message carries the inner
                // message only.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }
        /// <summary>
        /// 解压ZIP文件
        /// </summary>
        /// <param name="ZipFile">ZIP文件</param>
        /// <param name="TargetDirectory">解压到此目录</param>
        /// <param name="OverWrite">是否覆盖已存在的文件</param>
        public static void UnZip(string ZipFile, string TargetDirectory, bool OverWrite = true)
        {
            if (!Directory.Exists(TargetDirectory))
            {
                throw new FileNotFoundException("指定的目录: " + TargetDirectory + " 不存在!");
            }

            // The target path is later joined by plain string concatenation, so it must end in a
            // backslash.
            if (!TargetDirectory.EndsWith("\\"))
                TargetDirectory += "\\";

            using (var s = new ZipInputStream(File.OpenRead(ZipFile)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = "";
                    string pathToZip = "";
                    pathToZip = theEntry.Name;
                    // For an entry "sub/a.txt", directoryName is "sub\" and fileName "a.txt". For
                    // a root entry "a.txt", directoryName is "\".
                    if (pathToZip != "")
                        directoryName = Path.GetDirectoryName(pathToZip) + "\\";

                    string fileName = Path.GetFileName(pathToZip);
                    // An entry such as "..\x.txt" resolves outside the target and is skipped
                    // without an error.
                    if (!IsInsideDirectory(TargetDirectory, TargetDirectory + directoryName + fileName))
                        continue;
                    Directory.CreateDirectory(TargetDirectory + directoryName);
                    if (fileName != "")
                    {
                        // The test reduces to OverWrite or the file being missing; with OverWrite
                        // false an existing file is kept and that entry's data is not read.
                        if ((File.Exists(TargetDirectory + directoryName + fileName) & OverWrite) || (!File.Exists(TargetDirectory + directoryName + fileName)))
                        {
                            using (FileStream streamWriter = File.Create(TargetDirectory + directoryName + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read returns the current entry's bytes only and 0 at its
                                    // end, so each file gets just its own data.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                        streamWriter.Write(data, 0, size);
                                    else
                                        break;
                                }
                                streamWriter.Close();
                            }
                        }
                    }
                }
                s.Close();
            }
        }

        /// <summary>
        /// 解压ZIP文件
        /// </summary>
        /// <param name="ZipFile">ZIP文件</param>
        /// <param name="TargetDirectory">解压到此目录</param>
        /// <param name="OverWrite">是否覆盖已存在的文件</param>
        public static void NewUnZip(string ZipFile, string TargetDirectory, bool OverWrite = true, string name = "")
        {
            if (!Directory.Exists(TargetDirectory))
            {
                throw new FileNotFoundException("指定的目录: " + TargetDirectory + " 不存在!");
            }

            if (!TargetDirectory.EndsWith("\\"))
                TargetDirectory += "\\";

            using (var s = new ZipInputStream(File.OpenRead(ZipFile)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = "";
                    string pathToZip = "";
                    pathToZip = theEntry.Name;
                    if (pathToZip != "")
                        directoryName = Path.GetDirectoryName(pathToZip) + "\\";

                    // A non-empty name replaces every entry's file name, so with OverWrite true,
                    // later entries in the same folder replace earlier ones.
                    string fileName = name == "" ? Path.GetFileName(pathToZip) : name;
                    if (!IsInsideDirectory(TargetDirectory, TargetDirectory + directoryName + fileName))
                        continue;

                    // When OverWrite is true the existing file is deleted first, so the test below
                    // finds it missing and the file is rewritten.
                    if (OverWrite && File.Exists(TargetDirectory + directoryName + fileName))
                    {
                        File.Delete(TargetDirectory + directoryName + fileName);
                    }
                    Directory.CreateDirectory(TargetDirectory + directoryName);
                    if (fileName != "")
                    {
                        if ((File.Exists(TargetDirectory + directoryName + fileName) & OverWrite) || (!File.Exists(TargetDirectory + directoryName + fileName)))
                        {
                            using (FileStream streamWriter = File.Create(TargetDirectory + directoryName + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                        streamWriter.Write(data, 0, size);
                                    else
                                        break;
                                }
                                streamWriter.Close();
                            }
                        }
                    }
                }
                s.Close();
            }
        }

        /// <summary>
        /// Both paths are resolved with GetFullPath first, so ".." segments are applied before the
        /// comparison.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            string basePath = Path.GetFullPath(baseDirectory);
            // Both sides end in a separator, so "C:\t2\a" does not count as inside "C:\t". The
            // comparison ignores case, as Windows paths do.
            string separator = Path.DirectorySeparatorChar.ToString();
            if (!basePath.EndsWith(separator))
                basePath += separator;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(separator))
                fullPath += separator;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HttpDownload(string url, string path, Action<int> action = null)
        {
            string tempPath = Path.GetDirectoryName(path);//返回文件路径
            Directory.CreateDirectory(tempPath);//创建一个临时目录
            // The file is written straight to path; the earlier copy is deleted so Append mode
            // starts from an empty file.
            string tempFile = tempPath + "\\" + Path.GetFileName(path); //临时文件
            if (File.Exists(tempFile))
                File.Delete(tempFile);    //存在则删除
            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    // The response is requested only after the file is opened, so a request
                    // failure still leaves an empty file behind.
                    HttpWebResponse myp = (HttpWebResponse)((HttpWebRequest)(WebRequest.Create(url))).GetResponse();
                    long totalDownloadedByte = myp.ContentLength;
                    using (Stream st = myp.GetResponseStream())
                    {
                        int size1 = 0;
                        byte[] by = new byte[10240];
                        int osize = st.Read(by, 0, by.Length);
                        while ((osize > 0))
                        {
                            fs.Write(by, 0, osize);
                            size1 += 10240;
                            // size1 grows by 10240 on every pass, and progress is in thousandths.
                            // With ContentLength 102400, the first pass gives 100 and the action
                            // gets 100; the tenth gives 1000.
                            if ((int)(((double)size1 / (double)totalDownloadedByte) * 1000) % 100 == 0)
                            {
                                if (action != null)
                                    action((int)(((double)size1 / (double)totalDownloadedByte) * 1000));
                            }
                            osize = st.Read(by, 0, by.Length);
                        }
                        // Returning true means the stream reached its end without an exception;
                        // the length is not checked.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, network or file, returns false and is not logged.
                return false;
            }
        }
        /// <summary>
        /// 压缩临时日志用于上传
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool UnzipUserLogsAndDB(string filepath)
        {
            try
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                string tempPath = Path.GetDirectoryName(filepath);

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string logPath = Path.Combine(root, "LogFiles");
                // Only .log files directly in LogFiles are taken, and the extension match is
                // case-sensitive.
                List<string> pathList = Directory.GetFiles(logPath).Where(p => Path.GetExtension(p).Equals(".log")).ToList();
                string dateStr = DateTime.Now.ToString("yyyyMMdd");
                // Today's log is named from today's date as yyyyMMdd; it is zipped from a copy in
                // the staging folder rather than from LogFiles.
                if (pathList.Contains(Path.Combine(logPath, dateStr + ".log")))
                {
                    pathList.Remove(Path.Combine(logPath, dateStr + ".log"));
                    // Copy overwrites here, so a leftover copy in the staging folder is replaced.
                    File.Copy(Path.Combine(logPath, dateStr + ".log"), Path.Combine(tempPath, dateStr + ".log"), true);
                    pathList.Add(Path.Combine(tempPath, dateStr + ".log"));
                }
                string baseDBPath = Path.Combine(root, "DataBase", "zlCloudPos.db");
                // The current database name comes from AppContext.Instance.CurrentDbNameV5.
                string stableDBPath = Path.Combine(root, "DataBase", AppContext.Instance.CurrentDbNameV5);
                if (File.Exists(baseDBPath))
                {
                    string outBaseDBPath = Path.Combine(tempPath, "zlCloudPos.db");
                    File.Copy(baseDBPath, outBaseDBPath, true);
                    pathList.Add(outBaseDBPath);
                }
                if (File.Exists(stableDBPath))
                {
                    // The current database is copied under the fixed name newzlStableCloudPos.db.
                    string outStableBDPath = Path.Combine(tempPath, "newzlStableCloudPos.db");
                    File.Copy(stableDBPath, outStableBDPath, true);
                    pathList.Add(outStableBDPath);
                }
                string backDBPath = Path.Combine(root, "DataBase", AppContext.Instance.CurrentDbNameV5 + ".bk");
                if (File.Exists(backDBPath))
                {
                    // The .bk file is added from its own location without a copy.
                    pathList.Add(backDBPath);
                }
                var deviceJson = Path.Combine(root, "device.json");
                if (File.Exists(deviceJson))
                {
                    var outdevice = Path.Combine(tempPath, "device.json");
                    File.Copy(deviceJson, outdevice, true);
                    pathList.Add(outdevice);
                }
                // The staging folder is the ZIP's folder, so the copies stay beside the ZIP after
                // it is written.
                return ZipHelper.ZipFile(pathList, filepath);
            }
            catch (Exception ex)
            {
                LogHelper.Error("UnzipUserLogsAndDB err", ex);
                return false;
            }
        }
        /// <summary>
        /// 压缩本地数据库和日志文件
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool UnzipUserFils(string filepath)
        {
            try
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                string tempPath = Path.GetDirectoryName(filepath); ;
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string logPath = Path.Combine(root, "LogFiles");
                List<string> pathList = new List<string>();
                // LogFiles and DataBase must exist, or GetFiles throws and the method returns
                // false; logs and tmp are optional. All searches include subfolders.
                Directory.GetFiles(logPath, "*.log", SearchOption.AllDirectories).ToList().ForEach(i =>
                {
                    // Copies are flat, so two files with the same name from different folders go
                    // to one staging path, the later copy wins and the path is listed twice.
                    var file = Path.Combine(tempPath, Path.GetFileName(i));
                    File.Copy(i, file, true);
                    pathList.Add(file);
                });
                string databasepath = Path.Combine(root, "DataBase");
                Directory.GetFiles(databasepath, "*.db", SearchOption.AllDirectories).ToList().ForEach(i =>
                {
                    var file = Path.Combine(tempPath, Path.GetFileName(i));
                    File.Copy(i, file, true);
                    pathList.Add(file);
                });
                Directory.GetFiles(databasepath, "*.db.bak", SearchOption.AllDirectories).ToList().ForEach(i =>
                {
                    var file = Path.Combine(tempPath, Path.GetFileName(i));
                    File.Copy(i, file, true);
                    pathList.Add(file);
                });
                // Only the root folder is searched for device*.json.
                Directory.GetFiles(root, "device*.json").ToList().ForEach(i =>
                {
                    var file = Path.Combine(tempPath, Path.GetFileName(i));
                    File.Copy(i, file, true);
                    pathList.Add(file);
                });
                string logspath = Path.Combine(root, "logs");
                if (Directory.Exists(logspath))
                    Directory.GetFiles(logspath, "*.log", SearchOption.AllDirectories).ToList().ForEach(i =>
                    {
                        var file = Path.Combine(tempPath, Path.GetFileName(i));
                        File.Copy(i, file, true);
                        pathList.Add(file);
                    });
                string tmppath = Path.Combine(root, "tmp");
                if (Directory.Exists(tmppath))
                    Directory.GetFiles(tmppath, "*.log", SearchOption.AllDirectories).ToList().ForEach(i =>
                    {
                        var file = Path.Combine(tempPath, Path.GetFileName(i));
                        File.Copy(i, file, true);
                        pathList.Add(file);
                    });
                // The result is ZipHelper.ZipFile's result.
                return ZipHelper.ZipFile(pathList, filepath);
            }
            catch (Exception ex)
            {
                LogHelper.Error("UnzipUserLogsAndDB err", ex);
                return false;
            }
        }

        /// <summary>
        /// 获取SD卡剩余存储空间大小
        /// </summary>
        /// <returns>结果</returns>
        public static long GetSDAvaliableSize()
        {
            long lSDAvaliableSize = 0;

            try
            {
                string programPath = Application.StartupPath;

                // The drive letter is the text before the first colon: "D:\App" gives "D:\". A
                // path with no colon, such as a network share, matches no drive and returns 0.
                string[] sArrayPath = programPath.Split(':');
                string surfacePath = sArrayPath[0];
                surfacePath += ":\\";
                System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();

                foreach (System.IO.DriveInfo drive in allDrives)
                {
                    // Drive names compare ignoring case; TotalFreeSpace counts all free bytes, not
                    // just the user's quota.
                    if (string.Equals(drive.Name, surfacePath, StringComparison.CurrentCultureIgnoreCase))
                    {
                        lSDAvaliableSize = drive.TotalFreeSpace;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown to the caller rather than turned into 0.
                throw ex;
            }

            return lSDAvaliableSize;
        }
    }
}
