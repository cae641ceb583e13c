/*
 * Repeats the payment-row layout of OrderPayEntity, column for column, as a separate SqlSugar
 * table with the same handover, store, bill and payment fields. It has no bill-offset flag and no
 * bill-source column. tradetype and tradeid carry no SugarColumn attribute, so SqlSugar maps them
 * with its default column settings.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class OrderPayExpandEntity
    {
        /// <summary>
        /// This identity key is generated by the database and is independent of the ids in
        /// OrderPayEntity.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = false)]
        public int id
        {
            set;
            get;
        }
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
        /// The amount is stored as text here too, so summing it needs the same parsing as
        /// OrderPayEntity.paytotal.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paytotal { get; set; }
        [SugarColumn(IsNullable = true)]
        public string ordertype { get; set; }
        public string tradetype { get; set; }
        public string tradeid { get; set; }
        /// <summary>
        /// The property is a non-nullable DateTime despite IsNullable, so an unset time reads as
        /// DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
