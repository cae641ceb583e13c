namespace FendaTec.Models
{
    /// <summary>
    /// 标签的一项(文字或条码)
    /// </summary>
    public class LabelTempPropertyEntity
    {
        public string text { get; set; }

        /// <summary>
        /// 1:条码
        /// </summary>
        public int isBarCode { get; set; }

        /// <summary>
        /// 字体"n,n"
        /// </summary>
        public string font { get; set; }

        public string height { get; set; }

        public string angle { get; set; }

        /// <summary>
        /// 条码尺寸"宽,高"
        /// </summary>
        public string barcodesize { get; set; }

        public string directionX { get; set; }

        public string directionY { get; set; }
    }
}
