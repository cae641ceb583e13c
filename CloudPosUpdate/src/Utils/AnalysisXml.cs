using CloudPosUpdate.Interface;
using CloudPosUpdate.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CloudPosUpdate.Utils
{
    /// <summary>
    /// 解析升级信息 updateInfo.xml(SelleVan 写入,根节点 updateinfo)和更新包内的清单 files.xml:
    /// &lt;files&gt;&lt;file fileName="FendaTec.exe" filePath=""/&gt;&lt;file fileName="a.js" filePath="Html\js"/&gt;&lt;/files&gt;,
    /// filePath 是文件在包内和安装目录下所在的目录(相对路径,空为根目录)。
    /// </summary>
    public class AnalysisXml : IAnalysisXml
    {
        public const string MANIFEST = "files.xml";

        public void AnalysisXmlUpdate(string path)
        {
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            foreach (XmlNode child in doc.SelectSingleNode("updateinfo").ChildNodes)
            {
                var property = typeof(UpdateInfoEntity).GetProperty(child.Name);
                if (child is XmlElement && property != null && property.PropertyType == typeof(string))
                {
                    property.SetValue(info, child.InnerText);
                }
            }
            info.tempPath = Path.Combine(info.rootPath, "temp");
            info.zipPath = Path.Combine(info.tempPath, info.packagename);
            info.unzipPath = Path.Combine(info.tempPath, Guid.NewGuid().ToString());
            info.exePath = Path.Combine(info.rootPath, "FendaTec.exe");
        }

        /// <summary>
        /// 全量包:清单中最后一个文件是安装程序
        /// </summary>
        public FileInfoEntity AnalysisXmlFull(string path)
        {
            List<FileInfoEntity> files = AnalysisXmlIn(path);
            return files[files.Count - 1];
        }

        public List<FileInfoEntity> AnalysisXmlIn(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            List<FileInfoEntity> files = new List<FileInfoEntity>();
            foreach (XmlNode child in doc.SelectSingleNode("files").ChildNodes)
            {
                XmlElement xe = child as XmlElement;
                if (xe != null)
                {
                    files.Add(new FileInfoEntity { filename = xe.GetAttribute("fileName"), filepath = xe.GetAttribute("filePath") });
                }
            }
            return files;
        }
    }
}
