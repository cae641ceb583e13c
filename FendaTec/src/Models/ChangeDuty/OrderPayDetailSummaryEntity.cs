/*
 * SqlSugar table row for one payment-method summary line, tagged with changedutycode, shop and
 * branch, holding sale, return and subtotal amounts and counts in plain and real-prefixed forms.
 * Every amount and count is a string column, so sums must be parsed by the caller. Most counts
 * start at "0", but saleamount, returnamount, realreturnamount and subtotal start null.
 */
using System;
using SqlSugar;

namespace FendaTec.Models.ChangeDuty
{
    public class OrderPayDetailSummaryEntity
    {
        /// <summary>
        /// Identity primary key, so the database assigns the value on insert.
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// Nullable, like every other column here except id.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string changedutycode { get; set; }

        /// <summary> 
        /// 网点编号 
        /// </summary> 
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }


        /// <summary>
        /// 支付code
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paycode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string payname { get; set; }


        /// <summary>
        /// 支付code扩展
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paycodeexpand { get; set; }

        /// <summary>
        /// 名称扩展
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string paynameexpand { get; set; }
       

        /// <summary>
        /// businessname
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordertype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string saleamount { get; set; }//销售额

        [SugarColumn(IsNullable = true)]
        public string realsaleamount { get; set; } = "0"; //实销售额

        [SugarColumn(IsNullable = true)]
        public string returnamount { get; set; }//退款额

        [SugarColumn(IsNullable = true)]
        public string realreturnamount { get; set; }//实退款额

        /// <summary>
        /// 消费次数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string realsalenum { get; set; } = "0";

        /// <summary>
        /// 退款次数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string realreturnnum { get; set; } = "0";

        [SugarColumn(IsNullable = true)]
        public string realsubtotal { get; set; } = "0";

        [SugarColumn(IsNullable = true)]
        public string realsubtotalnum { get; set; } = "0";

        [SugarColumn(IsNullable = true)]
        public string subtotal { get; set; }

        [SugarColumn(IsNullable = true)]
        public string salenum { get; set; } = "0";

        [SugarColumn(IsNullable = true)]
        public string returnnum { get; set; } = "0";


        [SugarColumn(IsNullable = true)]
        public string subnum { get; set; } = "0";


        /// <summary>
        /// createtime and updatetime are non-nullable DateTime properties despite IsNullable, so an
        /// unset value is DateTime.MinValue rather than null.
        /// </summary>
        [SugarColumn(IsNullable =true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }



    }
}
