/*
 * Holds one payment-related line of a shift handover. SqlSugar maps it to a table whose columns
 * follow the property names. changedutycode ties the row to a handover, shopcode and branchcode to
 * a store, and ticketcode to a bill. paytype sorts the row into one of the kinds listed in its
 * comment. Amounts and times are kept as text, so any code that totals paytotal has to parse it
 * first.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class OrderPayEntity
    {
        /// <summary>
        /// The database assigns this identity key on insert, so a new instance does not need an id
        /// before it is saved.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = false)]
        public int id
        {
            set;
            get;
        }
        /// <summary>
        /// Rows of the same handover share this code, and the summary tables in this namespace
        /// carry the same column, so it is the join point between detail and summary rows.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string changedutycode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }
        /// <summary>
        /// 类型：1-支付方式 2-外卖统计 3-加减现金
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytype { get; set; }
        [SugarColumn(IsNullable = true)]
        public string payname { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paycode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paycodeexpand { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paynameexpand { get; set; }
        [SugarColumn(IsNullable = true)]
        public string businesscode { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytime { get; set; }
        /// <summary>
        /// The paid amount is held as text rather than as a number, so a null or empty value has to
        /// be handled wherever it is summed.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytotal { get; set; }
        [SugarColumn(IsNullable = true)]
        public string ordertype { get; set; }

        /// <summary>
        /// 1-完成 2-取消
        /// </summary>
        public string tradetype { get; set; }

        /// <summary>
        /// 子订单号ID
        /// </summary>
        public string tradeid { get; set; }

        /// <summary>
        /// The column is declared nullable, but the property is a non-nullable DateTime, so a row
        /// built without a time holds DateTime.MinValue, not null.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }

        /// <summary>
        /// 清扫单他店账单抵扣标记 0-否 1-是，默认0
        /// 另外：充值卡支付时，标识“其他储值”字段（不入账）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string salebilloffsetflag { set; get; } = "0";

        /// <summary>
        /// 账单来源:1-堂食 2-外卖 3-外带 4-电子卡券
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; } = "1";
    }
}
