namespace FendaTec.Models
{
    /// <summary>
    /// 小票的一行(驱动打印时)
    /// </summary>
    public class PrintEntity
    {
        /// <summary>
        /// 文本;logo时为base64图片
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 字号级别:(widthLevel+1)*9磅
        /// </summary>
        public int widthLevel { get; set; }

        /// <summary>
        /// 高度倍数(ESC/POS 字号的高半字节)
        /// </summary>
        public int heightLevel { get; set; }

        /// <summary>
        /// 0左1中2右
        /// </summary>
        public string layout { get; set; }

        public string isLogo { get; set; }

        public string isQRCode { get; set; }

        public string bold { get; set; }
    }
}
