using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Marked obsolete, so every use compiles with a warning. Its ispay codes run 1 to 4, while
    /// PayRecordEntity.paytotalheader uses 0 to 2. Status values cannot be copied between them
    /// unchanged. All amounts and balances are text and need parsing.
    /// </summary>
    [Obsolete("迁移备份")]
    public class PayDetailEntitybk 
    {
        ///<summary>
        /// 编号
        ///</summary>
		[SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        ///<summary>
        /// 消费单号
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }
        ///<summary>
        /// 支付方式代码
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string paytypecode { get; set; }
        ///<summary>
        /// 支付方式名称
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string paytypename { get; set; }
        ///<summary>
        /// 支付金额
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string payamount { get; set; }
        ///<summary>
        /// 卡片代码
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string paycardcode { get; set; }
        ///<summary>
        /// 交易类型
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string businesscode { get; set; }
        ///<summary>
        /// 卡片单号
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string countcardnums { get; set; }
        ///<summary>
        /// 卡片交易后余额
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string paycredit { get; set; }
        ///<summary>
        /// 消费时间
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string paytime { get; set; }
        ///<summary>
        /// 外卖单号
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string ordercode { get; set; }
        ///<summary>
        /// 订单号
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string apiordercode { get; set; }
        ///<summary>
        /// 支付状态(1等待支付2支付中3支付成功4支付取消)
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string ispay { get; set; }
        ///<summary>
        /// 子支付方式代码
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string subpaytypecode { get; set; }
        ///<summary>
        /// 子支付方式名称
        ///</summary>
		[SugarColumn(IsNullable = true)]
        public string subpaytypename { get; set; }
        /// <summary>
        /// 找零金额
        /// </summary>
		[SugarColumn(IsNullable = true)]
        public string changecredit { get; set; }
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
    }
}
