/*
 * Downloads a URL to a local file over HTTP and resumes with a Range request when the file already
 * exists. A HEAD request first fetches the total length, which decides whether the file is already
 * complete and is the denominator for progress. Optional callbacks receive anonymous objects with
 * stat, name, rate and path fields: stat "0" marks progress and "1" marks completion. Errors are
 * rethrown as a plain Exception carrying only the message, and the file stream is always closed.
 */
using System;
using System.IO;
using System.Net;

namespace FendaTec.Utils
{
    class DownloadUtils
    {

        /// <summary>
        /// 下载文件,支持断点下载
        /// </summary>
        /// <param name="SourceFile">原文件URL</param>
        /// <param name="DesFile">目标文件，如果文件已存在则尝试断点下载</param>
        public void DownloadFile(string SourceFile, string DesFile, Action<Object> p = null, Action<Object> execAfter = null)
        {
            string fileName = Path.GetFileName(DesFile);
            long startPos = 0;

            long currentRealLen = 0;

            FileStream writeStream = null;

            long fileLength = 0;

            try
            {
                //获取需要下载文件的长度
                fileLength = GetHttpLength(SourceFile);
                // GetHttpLength returns -1 on a WebException. It also returns -1 when a 200 HEAD
                // response has no Content-Length header, because ContentLength is -1 in that case.
                if (fileLength == -1)
                {
                    throw new Exception("获取文件异常");
                }
                if (File.Exists(DesFile))//如果已经存在则继续下载
                {
                    writeStream = File.OpenWrite(DesFile);
                    // OpenWrite opens at position 0 without truncating, so the existing length is
                    // the number of bytes already downloaded and the resume point.
                    startPos = writeStream.Length;
                    currentRealLen = startPos;
                    // A file already at full length is reported complete without sending any GET.
                    if (startPos == fileLength)
                    {
                        if (execAfter != null)
                        {
                            execAfter(new
                            {
                                stat = "1",
                                name = fileName,
                                rate = "100%",
                                path = "file:///" + DesFile.Replace("\\","/")
                            });
                        }
                        return;
                    }
                    // Moves from position 0 to the end of the existing data so new bytes are
                    // appended.
                    writeStream.Seek(startPos, SeekOrigin.Current);
                }
                else//不存在就生成该文件
                {
                    string parent = Path.GetDirectoryName(DesFile);
                    if (!Directory.Exists(parent))
                    {
                        Directory.CreateDirectory(parent);
                    }
                    File.Create(DesFile).Close();
                    writeStream = new FileStream(DesFile, FileMode.Create);
                    startPos = 0;
                }
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(SourceFile);
                if (startPos > 0)
                {
                    // 设置断点续传的开始位置
                    req.AddRange(startPos);
                }
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                // A server that ignores the Range header answers 200 with the whole body instead
                // of 206. The partial file is then truncated and rewritten from the start so bytes
                // are not duplicated.
                if (startPos > 0 && rsp.StatusCode == HttpStatusCode.OK)
                {
                    // 服务器返回完整内容，从头重新写入
                    writeStream.SetLength(0);
                    writeStream.Seek(0, SeekOrigin.Begin);
                    currentRealLen = 0;
                }
                using (Stream responseStream = rsp.GetResponseStream())
                {
                    // Each read may block for at most 5000 ms; a timeout throws and ends up in the
                    // catch.
                    responseStream.ReadTimeout = 5000;
                    int defaultReadLen = 1024 * 1024 * 10; //设置一次网络请求希望获取的数据量 10M = 10485760
                    Byte[] btArray = new Byte[defaultReadLen];
                    int contentSize = 0;
                    // The first chunk is read before the loop. Each iteration writes the pending
                    // chunk and then reads the next, so the loop ends on a 0-byte read at end of
                    // stream.
                    contentSize = responseStream.Read(btArray, 0, defaultReadLen);
                    currentRealLen += contentSize;
                    while (contentSize > 0)
                    {
                        writeStream.Write(btArray, 0, contentSize);
                        contentSize = responseStream.Read(btArray, 0, defaultReadLen);
                        currentRealLen += contentSize;
                        if (p != null)
                        {
                            // The rate is bytes so far divided by the HEAD length, formatted as a
                            // percentage. For example, 5242880 of 10485760 gives about 50.00%,
                            // with the culture deciding spacing and symbol placement.
                            p(new
                            {
                                stat = "0",
                                name = fileName,
                                rate = string.Format("{0:P}", Convert.ToSingle(currentRealLen) / Convert.ToSingle(fileLength)),
                                path = "file:///" + DesFile.Replace("\\", "/")
                            });
                        }
                    }
                }
                // Completion is signalled only when the byte count equals the HEAD length; a
                // shorter or longer result ends without calling execAfter.
                if (currentRealLen == fileLength)
                {
                    if (execAfter != null)
                    {
                        execAfter(new
                        {
                            stat = "1",
                            name = fileName,
                            rate = "100%",
                            path = "file:///" + DesFile.Replace("\\", "/")
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                // Rethrowing a new Exception keeps only the message; the original type and stack
                // trace are not carried along.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                }

            }
        }
        /// <summary>
        /// Sends a HEAD request with a 5-second timeout and returns its Content-Length. A non-200
        /// success status returns 0. A WebException returns -1, and GetResponse also throws one for
        /// 4xx and 5xx responses.
        /// </summary>
        private long GetHttpLength(string url)
        {
            long length = 0;
            try
            {
                var req = (HttpWebRequest)HttpWebRequest.CreateDefault(new Uri(url));
                req.Method = "HEAD";
                req.Timeout = 5000;
                var rsp = (HttpWebResponse)req.GetResponse();
                if (rsp.StatusCode == HttpStatusCode.OK)
                {
                    length = rsp.ContentLength;
                }
                rsp.Close();
                return length;
            }
            catch (WebException)
            {
                return -1;
            }
        }

    }
}
