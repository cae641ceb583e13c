using System.Drawing;

namespace FendaTec.Models
{
    /// <summary>
    /// 折行后的一段文本及其量得的尺寸
    /// </summary>
    public class StringEntity
    {
        public string content { get; set; }

        public float width { get; set; }

        public float height { get; set; }

        public Font font { get; set; }

        public Brush brush { get; set; }

        public Pen pen { get; set; }

        public string drawline { get; set; }
    }
}
