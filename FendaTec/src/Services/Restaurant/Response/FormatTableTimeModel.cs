namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 计费规则中规则基本信息结果
    /// </summary>
    public class FormatTableTimeModel
    {
        /// <summary>
        /// 天
        /// </summary>
        public int Days { get; set; }
        /// <summary>
        /// 时
        /// </summary>
        public int Hours { get; set; }
        /// <summary>
        /// 分
        /// </summary>
        public int Minutes { get; set; }
        /// <summary>
        /// 秒
        /// </summary>
        public int Seconds { get; set; }
    }
}
