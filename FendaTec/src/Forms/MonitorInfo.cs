using System.Drawing;

namespace FendaTec.Forms
{
    /// <summary>
    /// Plain data holder; Bounds is a Rectangle struct, so copies are independent.
    /// </summary>
    public class MonitorInfo
    {
        //true if this is the primary display monitor
        public bool IsPrimary;

        public Rectangle Bounds;
    }
}
