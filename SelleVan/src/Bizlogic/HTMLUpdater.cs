/*
 * Brings the H5 pages up to date from a ZIP package kept at RootPath\HTML5\html5.zip and extracts
 * it into RootPath\Html. If the stored package already has the expected hash it is extracted
 * without a download; otherwise it is downloaded and checked again before extraction.
 */
using System;
using SelleVan.Interface;

namespace SelleVan.Bizlogic
{
    public class HTMLUpdater : IHTMLUpdater
    {
        /// <summary>
        /// H5版本升级 
        /// </summary>
        /// <param name="md5">升级包的md5</param>
        /// <param name="dowloadurl">升级包的下载地址</param>
        public bool UpdateH5(string md5, string dowloadurl)
        {
            try
            {
                string rootPath = AppContext.Instance.RootPath;
                string filePath = System.IO.Path.Combine(rootPath, "HTML5", "html5.zip");
                // An empty placeholder html5.zip is created when missing so hashing has a file to
                // read; its hash will not match a real package, so a download follows.
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(rootPath, "HTML5")))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(rootPath, "HTML5"));
                    //不存在文件
                    if (!System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Create(filePath).Close();
                    }
                }
                else if (!System.IO.File.Exists(filePath)) //不存在文件
                {
                    System.IO.File.Create(filePath).Close();
                }
                String downLocalPathHtml = rootPath + "\\Html";

                Boolean gotComputerInformation = RegHelper.ChangeFIPS();
                // When RegHelper.ChangeFIPS returns false, nothing is hashed or downloaded and the
                // method still returns true.
                if (gotComputerInformation)
                {
                    //MD5计算
                    
                    string hashResult = FileHelper.GetMD5HashFromFile(filePath);
                    if (md5.Equals(hashResult) )//如果md5相同则直接解压
                    {
                        // UnZip throws if RootPath\Html does not exist, and that exception reaches
                        // the caller.
                        FileHelper.UnZip(filePath, downLocalPathHtml);
                    }
                    else if (FileHelper.HttpDownload(dowloadurl, filePath))
                    {

                        string newHashResult = FileHelper.GetMD5HashFromFile(filePath);
                        //解压文件
                        if (md5.Equals(newHashResult))
                        {
                            FileHelper.UnZip(filePath, downLocalPathHtml);
                        }
                        else
                        {
                            // False is returned only when the downloaded package fails the hash
                            // check, and the mismatching file stays in place.
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
