namespace FendaTec.Models
{
    /// <summary>
    /// 三联单模板(模板类型"11"的JSON)
    /// </summary>
    public class TriplicateModelEntity
    {
        public string width { get; set; }

        public ParagraphEntity title { get; set; }

        public ParagraphEntity ticketheader { get; set; }

        /// <summary>
        /// 商品表格列
        /// </summary>
        public ParagraphEntity orderinfoticket { get; set; }

        public ParagraphEntity ticketfooter { get; set; }

        public ParagraphEntity paytype { get; set; }

        public ParagraphEntity memberaccount { get; set; }
    }
}
