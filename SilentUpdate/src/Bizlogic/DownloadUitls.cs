using log4net;
using SilentUpdate.Forms;
using SilentUpdate.Models;
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 下载更新包:url → zipPath,进度和提示通过事件交给界面
    /// </summary>
    class DownloadUitls
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static event LabelErrMsgEventHandler LabelErrMsgEvent;
        public static event LabelPackageMsgEventHandler LabelPackageMsgEvent;
        public static event ShowGiveUpbtEventHandler ShowGiveUpbtEvent;
        public static event ProgressMaxEventHandler ProgressMaxEvent;
        public static event ProgressEventHandler ProgressEvent;

        //放弃下载
        private static volatile bool suspend;

        static DownloadUitls()
        {
            progressFrm.SuspendEvent += () => suspend = true;
        }

        /// <summary>
        /// 下载完成返回true;放弃或失败返回false,服务器应答错误时置isServerErr
        /// </summary>
        public static bool DownloadFile()
        {
            suspend = false;
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(info.url);
                request.Method = "GET";
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(info.zipPath, FileMode.Create))
                {
                    long total = response.ContentLength;
                    ProgressMaxEvent(total);
                    ShowGiveUpbtEvent(true);
                    byte[] buffer = new byte[8192];
                    long done = 0;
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
                        ProgressEvent(done);
                        LabelPackageMsgEvent(string.Format("{0}KB/{1}KB", done / 1024, total / 1024));
                    }
                }
                return true;
            }
            catch (WebException e)
            {
                info.isServerErr = e.Response != null;
                LabelErrMsgEvent(info.isServerErr ? "更新服务器异常" : "网络异常，下载中断");
                logger.Error("DownloadFile err " + e);
                return false;
            }
            catch (Exception e)
            {
                LabelErrMsgEvent("下载失败");
                logger.Error("DownloadFile err " + e);
                return false;
            }
            finally
            {
                ShowGiveUpbtEvent(false);
            }
        }
    }
}
