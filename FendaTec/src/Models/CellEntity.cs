namespace FendaTec.Models
{
    /// <summary>
    /// 表格单元格,除xpos外均为字符串
    /// </summary>
    public class CellEntity
    {
        public string content { get; set; }

        /// <summary>
        /// 画线:0无1左2右4上8下,可相加
        /// </summary>
        public string drawline { get; set; }

        public string brushcolor { get; set; }

        public string pencolor { get; set; }

        public string penwidth { get; set; }

        /// <summary>
        /// 横向占几列
        /// </summary>
        public string cellnumx { get; set; }

        /// <summary>
        /// 纵向占几行
        /// </summary>
        public string cellnumy { get; set; }

        public string fontname { get; set; }

        public string fontsize { get; set; }

        public string fontstyle { get; set; }

        public string alignment { get; set; }

        public string linealignment { get; set; }

        /// <summary>
        /// 所属列名,表体单元格按它对应到列
        /// </summary>
        public string columnname { get; set; }

        public string width { get; set; }

        public string height { get; set; }

        /// <summary>
        /// 在表格内的x坐标(由TableUtils设置)
        /// </summary>
        public float xpos { get; set; }
    }
}
