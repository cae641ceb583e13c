/*
 * Makes sure the temp folder and the extraction folder named in UpdateInfo exist, leaving existing
 * folders as they are. CreateDirectory also builds missing parents, so unzipPath inside tempPath
 * is created even without the first check.
 */
using SilentUpdate.Models;
using System;
using System.IO;

namespace SilentUpdate.Bizlogic
{
    class CreateDirUtils
    {
        /// <summary>
        /// 创建解压目录
        /// </summary>
        public static void CreateUnzipPath(){
            String unzipPath = UpdateInfo.Instance.updateInfo.unzipPath;
            String tempPath = UpdateInfo.Instance.updateInfo.tempPath;
            if (!Directory.Exists(tempPath)){
                Directory.CreateDirectory(tempPath);
            }
            if (!Directory.Exists(unzipPath)){
                Directory.CreateDirectory(unzipPath);
            }
        }
    }
}
