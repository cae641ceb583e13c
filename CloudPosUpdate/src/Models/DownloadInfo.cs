/*
 * Lazily creates one shared DownloadInfo whose DownloadEntity starts with a zero server file
 * length and no connection, and hands it out through Instance.
 */
namespace CloudPosUpdate.Models
{
    /// <summary>
    /// 下载信息类
    /// </summary>
    class DownloadInfo
    {
        public DownloadEntity downloadInfo = new DownloadEntity();
        public DownloadInfo() 
        {
            //初始化服务器文件的长度为0
            downloadInfo.serverFileLength = 0;
            downloadInfo.isConnect = false;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static DownloadInfo Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // calls still get the same object.
                lock (obj)
                {
                    if (_DownloadInfo == null)
                    {
                        _DownloadInfo = new DownloadInfo();
                    }
                    return _DownloadInfo;
                }
            }
        }
        private static DownloadInfo _DownloadInfo = null;
        private readonly static object obj = new object();
    }
}
