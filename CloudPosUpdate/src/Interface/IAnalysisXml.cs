using CloudPosUpdate.Models;
using System.Collections.Generic;

namespace CloudPosUpdate.Interface
{
    /// <summary>
    /// Parses the update description files found at a path.
    /// </summary>
    public interface IAnalysisXml
    {
        /// <summary>
        /// 解析增量文件（url）
        /// </summary>
        /// <param name="path">文件存储路径</param>
        void AnalysisXmlUpdate(string path);
        /// <summary>
        /// 解析全量文件
        /// </summary>
        /// <param name="path">文件存储路径</param>
        FileInfoEntity AnalysisXmlFull(string path);
        /// <summary>
        /// 解析增量文件
        /// </summary>
        /// <param name="path">文件存储路径</param>
        List<FileInfoEntity> AnalysisXmlIn(string path);
    }
}
