namespace InUpdate.Models
{
    public class UpdateInfoEntity
    {
        /// <summary>
        /// 升级文件包MD5码
        /// </summary>
        public string key { get; set; }
    }

    class UpdateInfo
    {
        public UpdateInfoEntity updateInfo = new UpdateInfoEntity();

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
