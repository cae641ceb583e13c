using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The string key is not generated, so set id before insert; a second row with the same id
    /// clashes with the key. Count and price are strings and must be parsed before any arithmetic,
    /// and decimal.Parse fails on null or empty text.
    /// </summary>
    public class PrepackagedSKUEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public string id { get; set; }
        /// <summary>
        /// 体系编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unitcount { get; set; }

        /// <summary>
        /// 商品单价
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unitprice { get; set; }
        /// <summary>
        /// 二维码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string qrcode { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string unit { get; set; }


        /// <summary>
        /// 主条码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string barcode { get; set; }


        /// <summary>
        /// 扩展条码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string extbarcodes { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
