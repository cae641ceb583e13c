namespace CloudPosUpdate.Models
{
     /// <summary>
     /// Flags are the strings "Y"/"N" and upgradetype is "0" or "1", so callers must compare text
     /// rather than test booleans.
     /// </summary>
     public class UpdateInfoEntity
     {
         /// <summary>
         /// 是否调用Web提供的启动程序(.exe) Y / N
         /// </summary>
         public string invoking { get; set; }
         /// <summary>
         ///更新文件包下载路径  http://ip/web/file
         /// </summary>
         public string url { get; set; }
         /// <summary>
         /// 是否强制升级（Y/N）
         /// </summary>
         public string isforce { get; set; }
         /// <summary>
         /// 升级软件对应的版本
         /// </summary>
         public string versionno { get; set; }
         /// <summary>
         /// 升级方式(0 全量 1 增量)
         /// </summary>
         public string upgradetype { get; set; }
         /// <summary>
         /// 升级文件包MD5码
         /// </summary>
         public string key { get; set; }
         /// <summary>
         /// 升级文件包名称
         /// </summary>
         public string packagename { get; set; }
         /// <summary>
         /// 升级版本描述（更新日志）
         /// </summary>
         public string versiondesc { get; set; }
         /// <summary>
         /// 前台主窗体句柄
         /// </summary>
         public string hWnd { get; set; }
         /// <summary>
         /// 当前工作目录
         /// </summary>
         public string rootPath { get; set; }
         /// <summary>
         /// 临时目录, 用于存储下载文件
         /// </summary>
         public string tempPath { get; set; }
         /// <summary>
         /// 压缩包路径
         /// </summary>
         public string zipPath { get; set; }
         /// <summary>
         /// 解压路径
         /// </summary>
         public string unzipPath { get; set; }
         /// <summary>
         /// 启动程序路径
         /// </summary>
         public string exePath { get; set; }
         /// <summary>
         /// 动态界面库路径
         /// </summary>
         public string dynamicFormLib { get; set; }
         /// <summary>
         /// 动态界面调用方法命名空间
         /// </summary>
         public string dynamicFormNamespace { get; set; }
         /// <summary>
         /// 服务器是否报错
         /// </summary>
         public bool isServerErr { get; set; }
         
     }
	/// <summary>
	/// Process-wide holder of the current update settings, reached only through Instance.
	/// </summary>
	class UpdateInfo
    {
        /// <summary>
        /// Callers read and write fields on this one entity, so every part of the updater sees the
        /// same values.
        /// </summary>
        public UpdateInfoEntity updateInfo = new UpdateInfoEntity();
        /// <summary>
        /// Private so that no second copy can be created outside Instance.
        /// </summary>
        private UpdateInfo() 
        {

        }

        /// <summary>
        /// 单例
        /// </summary>
        public static UpdateInfo Instance
        {
            get
            {
                // Creation and the null check both run inside the lock, so two threads asking at
                // once cannot each build their own copy.
                lock (obj)
                {
                    if (_UpdateInfo == null)
                    {
                        _UpdateInfo = new UpdateInfo();
                    }
                    return _UpdateInfo;
                }
            }
        }
        private static UpdateInfo _UpdateInfo = null;
        private readonly static object obj = new object();
    }
}
