using System.Drawing;

namespace FendaTec.Models
{
    /// <summary>
    /// 驱动打印的一个绘制项,位置与尺寸以百分之一英寸计
    /// </summary>
    public class DriveDrawEntity
    {
        /// <summary>
        /// 文本(string)或图片(Bitmap)
        /// </summary>
        public object content { get; set; }

        /// <summary>
        /// DriveModelTypeEnums:0文本,1图片
        /// </summary>
        public int type { get; set; }

        public float xpos { get; set; }

        public float ypos { get; set; }

        public float width { get; set; }

        public float height { get; set; }

        /// <summary>
        /// 旋转角度
        /// </summary>
        public float angle { get; set; }

        public Font font { get; set; }

        public Brush brush { get; set; }

        public Pen pen { get; set; }

        public StringFormat stringFormat { get; set; }

        /// <summary>
        /// 画线:0无1左2右4上8下,可相加
        /// </summary>
        public string drawline { get; set; }

        /// <summary>
        /// "1":坐标由模板指定
        /// </summary>
        public string custompos { get; set; }
    }
}
