using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One payment line of a PayRecordEntity, linked to it by guid. uid is generated on insert and
    /// is the one property left out when a line is turned into a column map for an update by
    /// apiordercode and ticketcode, so every other property is text (a non-text value would never
    /// be null and would always be written).
    /// </summary>
    public class PayRecordDetailEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }

        /// <summary>
        /// 支付记录guid
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string apiordercode { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tradetype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string paytypecode { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytypename { get; set; }

        [SugarColumn(IsNullable = true)]
        public string subpaytypename { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytotal { get; set; }

        [SugarColumn(IsNullable = true)]
        public string businesscode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string paytime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ispay { get; set; }

        [SugarColumn(IsNullable = true)]
        public string payaccount { get; set; }
    }
}
