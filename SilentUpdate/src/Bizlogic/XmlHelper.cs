/*
 * Reads the update's XML files. ReadInfoXml fills the shared UpdateInfo entity from the update
 * info file, FullReadXml picks the AppName value, and FullReadXml2 and InReadXml read the file
 * list inside an extracted package. Each method sets XmlResolver to null before loading, so no
 * external resources are fetched while parsing. ReadInfoXml and FullReadXml log errors and return
 * what they have, while FullReadXml2 and InReadXml let exceptions reach the caller.
 */
using log4net;
using SilentUpdate.Models;
using System;
using System.Reflection;
using System.Xml;

namespace SilentUpdate.Bizlogic
{
    public class XmlHelper
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 解析升级信息xml
        /// </summary>
        /// <param name="path"></param>
        public static UpdateInfoEntity ReadInfoXml(String path){
            try{
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                // The root is matched case-sensitively as updateinfo. If it is missing, xmlNode is
                // null, the next line throws, and the catch returns the entity with its earlier
                // values.
                XmlNode xmlNode = doc.SelectSingleNode("updateinfo");
                XmlNodeList xmlNodeList = xmlNode.ChildNodes;
                if(xmlNodeList != null){
                    foreach(XmlNode child in xmlNodeList){
                        // Unknown element names are ignored, and a repeated name overwrites the
                        // earlier value. rootPath, tempPath and unzipPath are never taken from the
                        // file.
                        switch (child.Name)
                        {
                            case "url":
                                UpdateInfo.Instance.updateInfo.url = child.InnerText;
                                break;
                            case "isforce":
                                UpdateInfo.Instance.updateInfo.isforce = child.InnerText;
                                break;
                            case "versionno":
                                UpdateInfo.Instance.updateInfo.versionno = child.InnerText;
                                break;
                            case "upgradetype":
                                UpdateInfo.Instance.updateInfo.upgradetype = child.InnerText;
                                break;
                            case "key":
                                UpdateInfo.Instance.updateInfo.key = child.InnerText;
                                break;
                            case "packagename":
                                UpdateInfo.Instance.updateInfo.packagename = child.InnerText;
                                break;
                            case "versiondesc":
                                UpdateInfo.Instance.updateInfo.versiondesc = child.InnerText;
                                break;
                            case "hWnd":
                                UpdateInfo.Instance.updateInfo.hWnd = child.InnerText;
                                break;
                        }
                    }
                    // Rebuilt from tempPath and packagename after the loop. For example,
                    // D:\App\temp and p1.zip give D:\App\temp\p1.zip; a file without packagename
                    // keeps whatever name was set before.
                    UpdateInfo.Instance.updateInfo.zipPath = UpdateInfo.Instance.updateInfo.tempPath + "\\" + UpdateInfo.Instance.updateInfo.packagename;
                }
            }catch(Exception e){
                logger.Error("ReadInfoXml err " + e);
            }
            // Returns the singleton's entity itself, so the caller and every other reader share
            // the same object.
            return UpdateInfo.Instance.updateInfo;
        }

        public static String FullReadXml(String path){
            String resultStr = "";
            try{
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                // Here the root is UpdateInfo, which differs in case from the one in ReadInfoXml;
                // XML names are case-sensitive.
                XmlNode xmlNode = doc.SelectSingleNode("UpdateInfo");
                XmlNodeList xmlNodeList = xmlNode.ChildNodes;
                if(xmlNodeList != null ){
                    foreach (XmlNode child in xmlNodeList)
                    {
                        switch (child.Name)
                        {
                            // The last AppName child wins; with none, or on any error, the initial
                            // empty string is returned.
                            case "AppName":
                                resultStr = child.InnerText;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("FullReadXml err " + e);
            }
            return resultStr;
        }

        public static String FullReadXml2(String path)
        {
            String resultStr = "";
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            XmlNode xmlNode = doc.SelectSingleNode("files");
            XmlNodeList xmlNodeList = xmlNode.ChildNodes;
            // Loops over every child but keeps only the last one's fileName. Each child must be an
            // element or the cast throws InvalidCastException, and a missing attribute yields an
            // empty string from GetAttribute.
            for(int i = 0;i < xmlNodeList.Count; i++){
                XmlElement xe = (XmlElement)xmlNodeList[i];
                resultStr = xe.GetAttribute("fileName");//获取name属性值
            }
            return resultStr;
        }

        /// <summary>
        /// 解析压缩包内xml,获取相关文件，进行移动替换操作
        /// </summary>
        /// <param name="path"></param>
        public static InFileEntity[] InReadXml(String path){
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            XmlNode xmlNode = doc.SelectSingleNode("files");
            XmlNodeList xmlNodeList = xmlNode.ChildNodes;
            // One slot per child node, filled in document order, so a files root with no children
            // gives an empty array.
            InFileEntity[] infileEntities = new InFileEntity[xmlNodeList.Count];
            for(int i = 0; i < xmlNodeList.Count; i++){
                InFileEntity inFileEntity = new InFileEntity();
                XmlElement xe = (XmlElement)xmlNodeList[i];
                // Missing attributes come back as empty strings, not null, so an entry exists for
                // every child even when its fields are absent.
                String fileName = xe.GetAttribute("fileName");//获取name属性值
                String filePath = xe.GetAttribute("filePath");
                inFileEntity.FileName = fileName;
                inFileEntity.FilePath = filePath;
                infileEntities[i] = inFileEntity;
            }
            return infileEntities;
        }
    }
}
