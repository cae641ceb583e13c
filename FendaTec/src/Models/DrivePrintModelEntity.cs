namespace FendaTec.Models
{
    /// <summary>
    /// 驱动模板打印的一项,坐标与尺寸以毫米计,均为字符串
    /// </summary>
    public class DrivePrintModelEntity
    {
        /// <summary>
        /// 文本;条码/二维码为其内容;logo为base64图片
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// DriveModelEnums
        /// </summary>
        public string type { get; set; }

        public string x { get; set; }

        public string y { get; set; }

        public string width { get; set; }

        public string height { get; set; }

        public string angle { get; set; }

        public string fontFamily { get; set; }

        public string fontSize { get; set; }

        /// <summary>
        /// FontStyle位:1粗2斜4下划线8删除线
        /// </summary>
        public string fontStyle { get; set; }

        /// <summary>
        /// 边框:0无1左2右4上8下,可相加
        /// </summary>
        public string border { get; set; }

        public string bordercolor { get; set; }

        public string borderwidth { get; set; }

        public string backgroundcolor { get; set; }

        public string fontcolor { get; set; }

        public string alignment { get; set; }

        public string linealignment { get; set; }

        /// <summary>
        /// 条码样式:"1"只打文字,"2"条码下加文字
        /// </summary>
        public string barcodeStyle { get; set; }
    }
}
