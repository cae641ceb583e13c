/*
 * Keeps the update details in one process-wide UpdateInfo instance, created lazily under a lock by
 * the Instance property. XMLUtils.CreatConfig reads these fields when it writes updateInfo.xml.
 */
namespace SelleVan.Bizlogic
{
    /// <summary>
    /// 服务器端Json更新信息
    /// </summary>
    public class UpdateInfo
    {
        public UpdateInfoEntity updateInfo = new UpdateInfoEntity();
        private static UpdateInfo _UpdateInfo = null;

        private static readonly object obj = new object();
        /// <summary>
        /// Every field starts as "" except invoking, which stays null. CreatConfig treats null like
        /// empty and so keeps its own invoking argument.
        /// </summary>
        private UpdateInfo()
        {
            updateInfo.url = "";
            updateInfo.isforce = "";
            updateInfo.versionno = "";
            updateInfo.upgradetype = "";
            updateInfo.key = "";
            updateInfo.packagename = "";
            updateInfo.versiondesc = "";
        }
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
    }

    public class UpdateInfoEntity
    {
        public string url { get; set; }
        public string isforce { get; set; }
        public string versionno { get; set; }
        public string upgradetype { get; set; }
        public string key { get; set; }
        public string packagename { get; set; }
        public string versiondesc { get; set; }
        public string invoking { get; set; }
    }
}
