using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace FendaTec.Utils
{
    /// <summary>
    /// 压缩文件
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// 把文件压缩到一个zip(文件放在根目录)
        /// </summary>
        public static bool ZipFile(List<string> files, string zipFile)
        {
            using (var zip = new ZipOutputStream(File.Create(zipFile)))
            {
                foreach (var file in files)
                {
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(file)));
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        stream.CopyTo(zip);
                }
            }
            return true;
        }
    }
}
