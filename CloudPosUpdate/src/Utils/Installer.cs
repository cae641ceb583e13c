using CloudPosUpdate.Interface;
using CloudPosUpdate.Models;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace CloudPosUpdate.Utils
{
    /// <summary>
    /// 安装解压后的更新包(path 为解压目录):增量把清单中的文件覆盖到安装目录,全量启动清单中的安装程序
    /// </summary>
    class Installer : IInstall
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAnalysisXml analysisXml = new AnalysisXml();

        public bool InInstall(string path)
        {
            try
            {
                string rootPath = UpdateInfo.Instance.updateInfo.rootPath;
                foreach (FileInfoEntity file in analysisXml.AnalysisXmlIn(Path.Combine(path, AnalysisXml.MANIFEST)))
                {
                    string dir = Path.Combine(rootPath, file.filepath);
                    Directory.CreateDirectory(dir);
                    File.Copy(Path.Combine(path, file.filepath, file.filename), Path.Combine(dir, file.filename), true);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error("InInstall err", e);
                return false;
            }
        }

        public bool FullInstall(string path)
        {
            try
            {
                FileInfoEntity setup = analysisXml.AnalysisXmlFull(Path.Combine(path, AnalysisXml.MANIFEST));
                Process p = new Process();
                p.StartInfo.FileName = Path.Combine(path, setup.filepath, setup.filename);
                p.StartInfo.WorkingDirectory = UpdateInfo.Instance.updateInfo.rootPath;
                p.Start();
                return true;
            }
            catch (Exception e)
            {
                logger.Error("FullInstall err", e);
                return false;
            }
        }
    }
}
