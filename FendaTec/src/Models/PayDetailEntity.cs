using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One payment of a sale ticket, found by ticketcode. id is generated on insert; a payment
    /// saved again with the same ticketcode, paytypecode and apiordercode takes over the stored id.
    /// All other values are text: paytime must parse as a date for the period queries.
    /// </summary>
    public class PayDetailEntity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 消费单号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        /// <summary>
        /// 支付方式代码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytypecode { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytypename { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string payamount { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string businesscode { get; set; }

        /// <summary>
        /// 卡片单号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string countcardnums { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytime { get; set; }

        /// <summary>
        /// 外卖单号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordercode { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string apiordercode { get; set; }

        /// <summary>
        /// 支付状态(1等待支付2支付中3支付成功4支付取消)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ispay { get; set; }

        /// <summary>
        /// 子支付方式代码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string subpaytypecode { get; set; }

        /// <summary>
        /// 子支付方式名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string subpaytypename { get; set; }

        /// <summary>
        /// 支付账号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string payaccount { get; set; }

        /// <summary>
        /// 支付机构返回余额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string balance { get; set; }

        [SugarColumn(IsNullable = true)]
        public string codetype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string familiarcustomersname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string familiarcustomersphone { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isprepay { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderno { get; set; }

        [SugarColumn(IsNullable = true)]
        public string orderstatus { get; set; }

        [SugarColumn(IsNullable = true)]
        public string paycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string payname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tradeno { get; set; }
    }
}
