/*
 * Summarises a handover's sales by order type and business name, keyed by changedutycode and split
 * by billsource. Each row records sale and return counts and amounts, a gift amount and a
 * subtotal, all as text.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class SalesSummaryEntity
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
        public string ordertype { get; set; }
        [SugarColumn(IsNullable = true)]
        public string businessname { get; set; }
        /// <summary>
        /// The counts and giftamount default to "0", while saleamount, returnamount and subtotal
        /// start as null on a new instance.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string salenum { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string returnnum { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string saleamount { get; set; }
        [SugarColumn(IsNullable = true)]
        public string returnamount { get; set; }
        [SugarColumn(IsNullable = true)]
        public string giftamount { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string subtotal { get; set; }
        /// <summary>
        /// These times are non-nullable DateTime despite the nullable columns, so unset values read
        /// as DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        /// <summary>
        /// 账单来源:1-堂食 2-外卖 3-外带 4-电子卡券 5-快餐
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; } = "1";
    }
}
