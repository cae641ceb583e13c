using log4net;
using SilentUpdate.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SilentUpdate.Bizlogic
{
    /// <summary>
    /// 安装解压后的更新包。包内清单 files.xml:
    /// &lt;files&gt;&lt;file fileName="FendaTec.exe" filePath=""/&gt;&lt;file fileName="a.js" filePath="Html\js"/&gt;&lt;/files&gt;,
    /// filePath 是文件在包内和安装目录下所在的目录(相对路径,空为根目录)。
    /// </summary>
    class Updater
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string MANIFEST = "files.xml";

        /// <summary>
        /// 增量更新:把清单中的文件覆盖到安装目录
        /// </summary>
        public static bool InUpdate(string unzipPath)
        {
            try
            {
                foreach (InFileEntity file in XmlHelper.InReadXml(Path.Combine(unzipPath, MANIFEST)))
                {
                    string dir = Path.Combine(UpdateInfo.Instance.updateInfo.rootPath, file.FilePath);
                    Directory.CreateDirectory(dir);
                    File.Copy(Path.Combine(unzipPath, file.FilePath, file.FileName), Path.Combine(dir, file.FileName), true);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error("InUpdate err " + e);
                return false;
            }
        }

        /// <summary>
        /// 全量更新:启动清单中的安装程序(最后一个 fileName)
        /// </summary>
        public static void FullUpdate(string unzipPath)
        {
            string setup = XmlHelper.FullReadXml2(Path.Combine(unzipPath, MANIFEST));
            Process.Start(Path.Combine(unzipPath, setup));
        }
    }
}
