namespace FendaTec.Models
{
    /// <summary>
    /// Carries no SqlSugar attributes. All four values are strings, so startnum must be parsed
    /// before any numeric use.
    /// </summary>
    public class RuleEntity
    {
        /// <summary>
        /// 开始数字
        /// </summary>
        public string startnum { get; set; }

        /// <summary>
        /// 规则
        /// </summary>
        public string rule { get; set; }

        /// <summary>
        /// 范围
        /// </summary>
        public string range { get; set; }

        /// <summary>
        /// 控制
        /// </summary>
        public string control { get; set; }
    }
}
