/*
 * Holds item-level sales lines of a handover, linked by changedutycode and ticketcode. Each line
 * records the SKU, its name and category, quantity, paid subtotal, refund figures, up to three
 * spec values, and the table and charge it belongs to. Counts and money are text. On a new
 * instance salenum, refundnum and refundtotal start as "0" and the spec slots as empty strings, so
 * a row built without them still has parseable or blank values instead of null.
 */
using System;
using SqlSugar;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// 交班表、交班日志
    /// </summary>
    public class OrderSkuEntity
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
        public string ticketcode { get; set; }
        public string skucode { get; set; }
        public string commodityname { get; set; }
        public string categoryname { get; set; }
        public string salenum { get; set; } = "0";
        public string paysubtotal { get; set; }

        /// <summary>
        /// The three spec slots default to empty strings, so unused slots are blank rather than
        /// null when read back in code.
        /// </summary>
        public string specvalue01 { get; set; } = "";
        public string specvalue02 { get; set; } = "";
        public string specvalue03 { get; set; } = "";

        public string refundnum { get; set; } = "0";
        public string refundtotal { get; set; } = "0";
        /// <summary>
        /// Both timestamps are non-nullable DateTime even though the columns are marked nullable,
        /// so unset values read as DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
        /// <summary>
        /// The table and charge codes are copied onto the sales line as text, so the line can still
        /// be reported if the table or charge setting changes later.
        /// </summary>
        public string tableno { get; set; }
        public string tablename { get; set; }
        public string chargescode { get; set; }
        public string chargesname { get; set; }

        /// <summary>
        /// The order time is kept in two separate text forms, and nothing in this type keeps them
        /// consistent with each other.
        /// </summary>
        public string ordertimesecond { get; set; }
        public string ordertimestr { get; set; }

        /// <summary>
        /// 账单来源:1-堂食 2-外卖 3-外带 4-电子卡券
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string billsource { get; set; } = "1";
    }
}
