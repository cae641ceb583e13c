using System;

namespace FendaTec.Update
{
    /// <summary>
    /// 下载器
    /// </summary>
    interface IDownloader
    {
        byte[] DownloadData(Uri address);
    }
}
