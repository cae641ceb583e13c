using System;
using System.Xml.Linq;

namespace RalviLin.Bizlogic
{
    /// <summary>
    /// Writes path\updateInfo.xml from UpdateInfo.Instance for the updater (SilentUpdate
    /// XmlHelper.ReadInfoXml reads the same element names), overwriting any earlier file.
    /// </summary>
    class XMLUtils
    {
        /// <summary>
        /// hWnd: the POS window the updater sends its messages to, written as a decimal number.
        /// </summary>
        internal static void CreatConfig(string path, IntPtr hWnd)
        {
            Save(path, hWnd.ToString());
        }

        /// <summary>
        /// Without a window: hWnd stays empty.
        /// </summary>
        internal static void CreatConfig(string path)
        {
            Save(path, "");
        }

        private static void Save(string path, string hWnd)
        {
            UpdateInfoEntity info = UpdateInfo.Instance.updateInfo;
            XElement updateInfo = new XElement("updateinfo"
                , new XElement("url", info.url)
                , new XElement("isforce", info.isforce)
                , new XElement("versionno", info.versionno)
                , new XElement("upgradetype", info.upgradetype)
                , new XElement("key", info.key)
                , new XElement("packagename", info.packagename)
                , new XElement("versiondesc", info.versiondesc)
                , new XElement("hWnd", hWnd)
                );
            updateInfo.Save(path + @"\updateInfo.xml");
        }
    }
}
