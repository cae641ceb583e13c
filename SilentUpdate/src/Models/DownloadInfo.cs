/*
 * Keeps one shared DownloadEntity behind a locked, lazily created Instance, starting with a server
 * file length of 0 and no connection.
 */
using System;

namespace SilentUpdate.Models
{
    class DownloadInfo
    {
        private static DownloadInfo _DownloadInfo = null;
        private static readonly object obj = new Object();
        public DownloadEntity downloadInfo = new DownloadEntity();

        /// <summary>
        /// The constructor is public, so separate instances can be built; only Instance returns the
        /// shared one.
        /// </summary>
        public DownloadInfo(){
            downloadInfo.serverFileLength = 0;
            downloadInfo.isConnect = false;
        }
        public static DownloadInfo Instance
        {
            get
            {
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
    }
}
