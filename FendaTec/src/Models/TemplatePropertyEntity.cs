namespace FendaTec.Models
{
    /// <summary>
    /// 标签模板的一项(文字或条码),位置和尺寸以毫米计,均为字符串
    /// </summary>
    public class TemplatePropertyEntity
    {
        public string name { get; set; }

        public string text { get; set; }

        public string font { get; set; }

        public string angle { get; set; }

        public string height { get; set; }

        public string directionX { get; set; }

        public string directionY { get; set; }

        public string disX { get; set; }

        public string disY { get; set; }

        /// <summary>
        /// 1:条码
        /// </summary>
        public int isBarCode { get; set; }

        /// <summary>
        /// 条码尺寸"宽,高"
        /// </summary>
        public string barcodesize { get; set; }

        public string isEdit { get; set; }
    }
}
