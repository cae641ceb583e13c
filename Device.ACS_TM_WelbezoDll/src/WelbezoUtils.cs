/*
 * Wraps the native and Windows calls the scale driver uses: P/Invoke entry points of
 * TransferScale.dll and the kernel32 INI read and write functions. ACS_TM_Welbezo and the helper
 * program exchange settings and the RESULT key through those INI functions. The class also
 * provides a polling wait on that key and an HTTP download used to fetch the helper program.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Device.ACS_TM_WelbezoDll
{
    public class WelbezoUtils
    {
        /// <summary>
        /// The driver joins both constants to AppDomain.CurrentDomain.BaseDirectory with "\\", so
        /// they use Windows separators.
        /// </summary>
        public const string WelbezoPath = "Library\\Welbezo";
        public const string WelbezoExeName = "WelbezoScale.exe";

        /// <summary>
        /// The runtime resolves this relative path when the first import is called, not when the
        /// class loads.
        /// </summary>
        private const string WelbezoDllName = "Library\\Welbezo\\TransferScale.dll";


        [DllImport(WelbezoDllName, EntryPoint = "TestCallFun", CharSet = CharSet.Ansi)]
        public static extern int TestCallFun(int a, int b, string c);

        [DllImport(WelbezoDllName, EntryPoint = "TestShowForm", CharSet = CharSet.Ansi)]
        public static extern int TestShowForm();

        [DllImport(WelbezoDllName, EntryPoint = "RecvDataFromScale", CharSet = CharSet.Ansi)]
        public static extern int RecvDataFromScale(int ScaleNo, int DataType, int FromNo, int ToNo, string DestFileName);


        [DllImport(WelbezoDllName, EntryPoint = "SendDataToScale", CharSet = CharSet.Ansi)]
        public static extern int SendDataToScale(string ScaleNoList, int DataType, string DataFileName,
            int DataFormat);


        [DllImport(WelbezoDllName, EntryPoint = "DeleteDataFromScale", CharSet = CharSet.Ansi)]
        public static extern int DeleteDataFromScale(string ScaleNoList, int DataType, int FromNo, int ToNo);


        [DllImport(WelbezoDllName, EntryPoint = "SetApplicationPath", CharSet = CharSet.Ansi)]
        public static extern void SetApplicationPath(string exePath);



        /// <summary>
        /// Creates the file, section or key if absent; passing "" as val stores an empty value,
        /// which is how RESULT is reset.
        /// </summary>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key,
                                                          string val, string filePath);

        /// <summary>
        /// Copies at most size-1 characters into retVal; a missing key or file yields def, here "".
        /// </summary>
        [DllImport("kernel32")]
        public static extern long GetPrivateProfileString(string section, string key,
                                                      string def, StringBuilder retVal,
                                                      int size, string filePath);

        /// <summary>
        /// Waits for the scale tool's RESULT. The wait ends without success when the token is
        /// cancelled or the tool has exited without writing one.
        /// </summary>
        public static bool QueryTask(string path, CancellationToken token = default(CancellationToken), Process tool = null)
        {
            bool taskSucceeded = false;
            while (true)
            {
                // exited is sampled before the INI is read, so a RESULT written just before the
                // helper ends is still read on that pass instead of being cut off by the exit
                // check.
                bool exited = tool != null && tool.HasExited;
                var address = path + "\\ScaleAddress.ini";
                StringBuilder sb = new StringBuilder(1024);
                // The file is reread on every pass because the helper writes it from another
                // process; the value is bounded by 1024 characters.
                GetPrivateProfileString("1", "RESULT", "", sb, 1024, address);
                var value = sb.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    // Example: RESULT "0" returns true, while "1" or any other non-empty text
                    // returns false at once.
                    taskSucceeded = value == "0";
                    break;
                }
                // With no tool and a default token, this loop only ends once RESULT is non-empty.
                if (exited || token.IsCancellationRequested)
                    break;
                Thread.Sleep(100);

            }
            return taskSucceeded;

        }

        /// <summary>
        /// Returns true after the whole response is copied to path and false on any exception; an
        /// existing file at path is deleted first, and a partial one is removed on failure.
        /// </summary>
        public static bool HttpDownload(string url, string path, Action<int> action = null)
        {
            string tempPath = Path.GetDirectoryName(path);
            Directory.CreateDirectory(tempPath);
            // This rebuilds the same full path as path from its directory and file name.
            string tempFile = tempPath + @"\" + Path.GetFileName(path);
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }

            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    HttpWebRequest myre = (HttpWebRequest)WebRequest.Create(url);
                    HttpWebResponse mp = (HttpWebResponse)myre.GetResponse();
                    var length = mp.ContentLength;
                    using (var stream = mp.GetResponseStream())
                    {
                        int numBytesToRead = 0;
                        byte[] n = new byte[10 * 1024];
                        int numBytesRead = stream.Read(n, 0, n.Length);
                        while (numBytesRead > 0)
                        {
                            fs.Write(n, 0, numBytesRead);
                            // Progress advances by the buffer size on each read.
                            numBytesToRead += 10240;
                            // Example: with ContentLength 102400, the first read counts 10240,
                            // giving 10240/102400*1000 = 100 per mille; 100 % 100 is 0, so action
                            // receives 100, and only multiples of 100 are reported.
                            if ((int)(numBytesToRead * (1.0) / length * 1000) % 100 == 0)
                            {
                                if (action != null)
                                    action((int)(numBytesToRead * 1.0 / length * 1000));
                            }
                            numBytesRead = stream.Read(n, 0, n.Length);
                        }
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // Errors during cleanup are swallowed so the method still returns false.
                try
                {
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }

        }

        
    }


}
