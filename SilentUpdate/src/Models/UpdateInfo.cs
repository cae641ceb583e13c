/*
 * Keeps the process's single UpdateInfoEntity. The locked Instance getter builds it once, and the
 * constructor fills defaults, forced upgrade among them, that ReadInfoXml later overwrites.
 */
using System;
using SilentUpdate.Bizlogic;
namespace SilentUpdate.Models
{
    public class UpdateInfo
    {
        private static UpdateInfo _UpdateInfo = null;
        private static readonly object obj = new Object();

        public UpdateInfoEntity updateInfo = new UpdateInfoEntity();

        private UpdateInfo(){
            updateInfo.url = "";
            updateInfo.isforce = "1";//初始化为强制升级
            updateInfo.versionno = "";
            updateInfo.upgradetype = "0";
            updateInfo.key = "";
            updateInfo.packagename = "";
            updateInfo.versiondesc = "";
            updateInfo.hWnd = "";
            // All local paths derive from the install directory, e.g. D:\App gives the temp folder
            // D:\App\temp.
            updateInfo.rootPath = RegHelper.GetInstallDir();
            updateInfo.tempPath = updateInfo.rootPath + "\\temp";
            updateInfo.zipPath = "";
            // A new GUID on each run gives a fresh extraction folder inside temp, so each run
            // unpacks into a folder of its own.
            updateInfo.unzipPath = updateInfo.tempPath + "\\" + System.Guid.NewGuid().ToString();
            updateInfo.isServerErr = false;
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
}
