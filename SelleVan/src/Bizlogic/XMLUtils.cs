/*
 * Writes updateInfo.xml into the given folder. It combines the UpdateInfo singleton's fields with
 * the caller's arguments. Releaser places this file in the same folder as the updater executable.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace SelleVan.Bizlogic
{
    class XMLUtils
    {
        /// <summary>
        ///  通过XElement创建
        /// </summary>
        /// <param name="dynamicFormLib">混淆目标dll名称,需包含文件类型(*.dll)</param>
        /// <param name="dynamicFormNamespace">要引入的命名空间的类名(*.frmMain)</param>
        internal static void CreatConfig(string dynamicFormLib, string dynamicFormNamespace, string invoking, string rootpath, string path,string intPtr="")
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // A non-empty invoking stored in UpdateInfo takes precedence over the argument, so the
            // value written may differ from what the caller passed.
            if (!string.IsNullOrEmpty(UpdateInfo.Instance.updateInfo.invoking))
            {
                invoking = UpdateInfo.Instance.updateInfo.invoking;
            }
            // For invoking "1" with no handle given, the handle comes from AppContext.Instance.
            // For any other invoking value, hWnd stays "" unless a handle is passed.
            if (invoking == "1"&&string.IsNullOrEmpty(intPtr))
            {
                intPtr = AppContext.Instance.Handle;
            }
                XElement updateInfo = new XElement("updateinfo"
                , new XElement("invoking", invoking)
                , new XElement("rootPath", rootpath)
                , new XElement("url", UpdateInfo.Instance.updateInfo.url)
                , new XElement("isforce", UpdateInfo.Instance.updateInfo.isforce)
                , new XElement("versionno", UpdateInfo.Instance.updateInfo.versionno)
                , new XElement("upgradetype", UpdateInfo.Instance.updateInfo.upgradetype)
                , new XElement("key", UpdateInfo.Instance.updateInfo.key)
                , new XElement("packagename", UpdateInfo.Instance.updateInfo.packagename)
                , new XElement("versiondesc", UpdateInfo.Instance.updateInfo.versiondesc)
                , new XElement("dynamicFormLib", dynamicFormLib)
                , new XElement("dynamicFormNamespace", dynamicFormNamespace)
                , new XElement("hWnd", intPtr)
                );

            // XElement.Save replaces any existing file, and the child elements are written in the
            // order listed above.
            updateInfo.Save(path + @"\updateInfo.xml");
        }
    }
}
