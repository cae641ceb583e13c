using System.Drawing;

namespace CloudPosUpdate.Properties
{
    /// <summary>
    /// 资源:加载界面的背景图
    /// </summary>
    internal class Resources
    {
        internal static Bitmap picture2
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("CloudPosUpdate.Properties.picture2.png")); }
        }
    }
}
