/*
 * Holds the header of a shift handover: the cashier, the duty period, sale and return totals,
 * discount sum, order counts, standby cash, and the retention and surrendered-cash figures. It is
 * keyed by changedutycode like the payment, item and summary detail tables. All money, counts and
 * times are strings, so totals computed from detail rows are converted to text before they are
 * stored here and parsed again when read.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class OrderSummaryEntity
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
        /// <summary>
        /// The cashier is recorded both by id and by name, so the handover still shows who closed
        /// it without a lookup.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string cashierid { get; set; }
        [SugarColumn(IsNullable = true)]
        public string cashiername { get; set; }
        [SugarColumn(IsNullable = true)]
        public string dutytime { get; set; }
        /// <summary>
        /// The start and end of the duty period are stored as text, and this type does not enforce
        /// a format or an order between them.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string starttime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string endtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string recordtime { get; set; }
        /// <summary>
        /// These are the handover-wide sale and return totals, kept as text.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string saletotal { get; set; }
        [SugarColumn(IsNullable = true)]
        public string returntotal { get; set; }
        /// <summary>
        /// standbycash has no SugarColumn attribute, unlike its neighbours, so SqlSugar maps it
        /// with default column settings.
        /// </summary>
        public string standbycash { get; set; }
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }

        [SugarColumn(IsNullable = true)]
        public string salebilldiscountsum { get; set; }
        /// <summary>
        /// Both order counts default to "0" on a new instance, so they parse as zero before any
        /// orders have been counted.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordernums { get; set; } = "0";
        [SugarColumn(IsNullable = true)]
        public string returnordernums { get; set; } = "0";

        /// <summary>
        /// 账单来源:1-堂食 2-外卖 3-外带 4-电子卡券
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; } = "1";

        /// <summary>
        /// The creation and update times are non-nullable DateTime, so unset values are
        /// DateTime.MinValue even though the columns allow null.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        /// <summary>
        /// 上一日留存金
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string lastretention { get; set; }
        /// <summary>
        /// 当前的留存金 交班明细表的内容进行相加
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string currentretention { get; set; }
        /// <summary>
        /// 上缴金额 现金统计表的内容进行相加
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string surrendercash { get; set; }
    }
}
