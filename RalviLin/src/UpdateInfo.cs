/*
 * Holds one process-wide record of update details, reached through a lazily created singleton
 * whose fields start as empty strings, so readers see no null before real values are filled in.
 */
namespace RalviLin
{
    public class UpdateInfo 
    {
        public UpdateInfoEntity updateInfo = new UpdateInfoEntity();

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

        private static  UpdateInfo _UpdateInfo = null;
        private static readonly object obj = new object();
        public static UpdateInfo Instance
        {
            get
            {
                // Locking on every read stops two threads from creating separate instances; the
                // returned entity itself is shared and changed with no lock.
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

    }
}
