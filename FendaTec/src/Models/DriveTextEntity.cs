namespace FendaTec.Models
{
    /// <summary>
    /// 三联单模板的一个文本项,均为字符串
    /// </summary>
    public class DriveTextEntity
    {
        /// <summary>
        /// 取值字段名(与数据的属性名对应)
        /// </summary>
        public string type { get; set; }

        public string text { get; set; }

        /// <summary>
        /// 固定文字(标签前缀或列名)
        /// </summary>
        public string consttext { get; set; }

        public string width { get; set; }

        public string height { get; set; }

        public string fontname { get; set; }

        public string fontsize { get; set; }

        public string fontstyle { get; set; }

        public string alignment { get; set; }

        public string linealignment { get; set; }

        public string drawline { get; set; }

        public string brushcolor { get; set; }

        public string pencolor { get; set; }

        public string penwidth { get; set; }

        /// <summary>
        /// 最多行数,负数为按宽度自动换行
        /// </summary>
        public string maxline { get; set; }
    }
}
