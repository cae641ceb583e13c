/*
 * Aggregates a handover's payments per payment method, keyed by changedutycode and split by
 * ordertype. Each row identifies a method by paycode and paycodeexpand, with their names. It
 * records sale, return and subtotal counts and amounts. The count columns and returnamount default
 * to "0", but saleamount and subtotal have no default and stay null until set.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class PaySummaryEntity
    {
        /// <summary>
        /// The database generates this identity key on insert.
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
        public string payname { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paycode { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paycodeexpand { get; set; }
        [SugarColumn(IsNullable = true)]
        public string paynameexpand { get; set; }
        /// <summary>
        /// The return count and amount start at "0", so a method with no returns still parses as
        /// zero.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string returnnum { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string returnamount { get; set; } = "0";
        /// <summary>
        /// saleamount has no default, unlike salenum, so a row built without it holds null for the
        /// amount but "0" for the count.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string saleamount { get; set; }
        [SugarColumn(IsNullable = true)]
        public string salenum { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string subtotal { get; set; }
        [SugarColumn(IsNullable = true)]
        public string subnum { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string ordertype { get; set; }
        /// <summary>
        /// Both times are non-nullable DateTime, so unset values read as DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
