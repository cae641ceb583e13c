namespace FendaTec.Models
{
    /// <summary>
    /// 驱动小票模板的一项
    /// </summary>
    public class PrintModelEntity
    {
        /// <summary>
        /// modeltype "0":List&lt;List&lt;CellEntity&gt;&gt;;"1"-"3":Bitmap;"4":TableEntity
        /// </summary>
        public object content { get; set; }

        public string modeltype { get; set; }

        /// <summary>
        /// "0"页头,"1"表体,"2"页尾
        /// </summary>
        public string section { get; set; }

        public string alignment { get; set; }

        public string linealignment { get; set; }

        public string angle { get; set; }

        /// <summary>
        /// 与上一项的间距
        /// </summary>
        public string topinterval { get; set; }

        /// <summary>
        /// "1"只在表格开始画列名,"2"每页都画
        /// </summary>
        public string isdrawcolumnname { get; set; }

        /// <summary>
        /// 表格行高
        /// </summary>
        public string tableheight { get; set; }

        /// <summary>
        /// 文本区宽度,空时用纸张宽度
        /// </summary>
        public string paperwidth { get; set; }
    }
}
