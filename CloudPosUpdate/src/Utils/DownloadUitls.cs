using CloudPosUpdate.Forms;
using CloudPosUpdate.Interface;
using CloudPosUpdate.Models;
using CloudPosUpdate.UserControls;
using log4net;
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace CloudPosUpdate.Utils
{
    /// <summary>
    /// 下载更新包 url → zipPath:先取服务器上文件的长度(HEAD),已下载一部分时从断点续传(Range),
    /// 进度和提示通过事件交给界面
    /// </summary>
    internal class DownloadUitls : IDownload
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public delegate void LabelErrMsgEventHandler(string msg);
        public delegate void LabelPackageMsgEventHandler(string msg);
        public delegate void ShowGiveUpbtEventHandler(bool isShow);

        public static event LabelErrMsgEventHandler LabelErrMsgEvent;
        public static event LabelPackageMsgEventHandler LabelPackageMsgEvent;
        public static event ShowGiveUpbtEventHandler ShowGiveUpbtEvent;
        public static event MyProgressBar.ProgressMaxEventHandler ProgressMaxEvent;
        public static event MyProgressBar.ProgressEventHandler ProgressEvent;

        //放弃下载
        private static volatile bool suspend;

        static DownloadUitls()
        {
            InteractionFrm.SuspendEvent += () => suspend = true;
        }

        /// <summary>
        /// 带界面的下载;放弃或失败返回false,服务器应答错误时置isServerErr
        /// </summary>
        public bool DownloadFile()
        {
            return Download(true);
        }

        /// <summary>
        /// 加载界面下的下载,不报告进度
        /// </summary>
        public bool DownloadFileLoad()
        {
            return Download(false);
        }

        private bool Download(bool report)
        {
            suspend = false;
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            DownloadEntity state = DownloadInfo.Instance.downloadInfo;
            try
            {
                HttpWebRequest head = (HttpWebRequest)WebRequest.Create(info.url);
                head.Method = "HEAD";
                using (WebResponse response = head.GetResponse())
                {
                    state.serverFileLength = response.ContentLength;
                }
                state.isConnect = true;
                Directory.CreateDirectory(info.tempPath);
                long done = File.Exists(info.zipPath) ? new FileInfo(info.zipPath).Length : 0;
                if (done > state.serverFileLength)
                {
                    done = 0;
                }
                if (report)
                {
                    ProgressMaxEvent?.Invoke(state.serverFileLength);
                    ShowGiveUpbtEvent?.Invoke(true);
                }
                if (done < state.serverFileLength)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(info.url);
                    if (done > 0)
                    {
                        request.AddRange(done);
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    {
                        if (response.StatusCode != HttpStatusCode.PartialContent)
                        {
                            done = 0;
                        }
                        using (FileStream file = new FileStream(info.zipPath, done > 0 ? FileMode.Append : FileMode.Create))
                        {
                            byte[] buffer = new byte[8192];
                            int n;
                            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                if (suspend)
                                {
                                    logger.Info("放弃下载");
                                    return false;
                                }
                                file.Write(buffer, 0, n);
                                done += n;
                                if (report)
                                {
                                    ProgressEvent?.Invoke(done);
                                    LabelPackageMsgEvent?.Invoke(string.Format("{0}KB/{1}KB", done / 1024, state.serverFileLength / 1024));
                                }
                            }
                        }
                    }
                }
                return done == state.serverFileLength;
            }
            catch (WebException e)
            {
                state.isConnect = e.Response != null;
                info.isServerErr = e.Response != null;
                LabelErrMsgEvent?.Invoke(info.isServerErr ? "更新服务器异常" : "网络异常，下载中断");
                logger.Error("DownloadFile err", e);
                return false;
            }
            catch (Exception e)
            {
                LabelErrMsgEvent?.Invoke("下载失败");
                logger.Error("DownloadFile err", e);
                return false;
            }
            finally
            {
                if (report)
                {
                    ShowGiveUpbtEvent?.Invoke(false);
                }
            }
        }
    }
}
