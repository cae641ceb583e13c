/*
 * Maps a SqlSugar stock row that repeats StockEntity's shop, branch, spu, sku, sellclearstorage,
 * stockstatus and time columns. It adds display data: unit name, commodity name, speclevel,
 * pricing and three spec name and value pairs. Unlike StockEntity, it has no timestamp column. The
 * spec and pricing columns share names with CommoditysDTO properties.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class StockDetailEntity
    {
        [SugarColumn(IsNullable = true, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }

        /// <summary>
        /// sellclearstorage and stockstatus are strings with no values defined here.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string sellclearstorage { get; set; }

        [SugarColumn(IsNullable = true)]
        public string stockstatus { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unitname { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        /// <summary>
        /// 商品价格梯度（当前使用）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string speclevel { get; set; }

        /// <summary>
        /// createtime has no SugarColumn attribute, so it takes the ORM defaults; as a DateTime it
        /// is DateTime.MinValue until set.
        /// </summary>
        public DateTime createtime { get; set; }


        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string pricing { get; set; }

        /// <summary>
        /// The spec columns pair by suffix: specname01 goes with specvalue01, and so on up to 03.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specname01 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specname02 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specname03 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue01 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue02 { get; set; }
        [SugarColumn(IsNullable = true)]
        public string specvalue03 { get; set; }
    }
}
