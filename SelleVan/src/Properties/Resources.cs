using System.IO;

namespace SelleVan.Properties
{
    /// <summary>
    /// 资源:升级工具 CloudPosUpdate.exe(编译后嵌入)
    /// </summary>
    internal class Resources
    {
        internal static byte[] CloudPosUpdate
        {
            get
            {
                using (Stream exe = typeof(Resources).Assembly.GetManifestResourceStream("SelleVan.Properties.CloudPosUpdate.exe"))
                using (MemoryStream bytes = new MemoryStream())
                {
                    exe.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
