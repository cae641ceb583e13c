using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A variant (SKU) of a product, keyed by uid and linked to its SPUEntity by spucode. barcode
    /// is the main code and extbarcodes holds further codes separated by commas. Every column is
    /// text.
    /// </summary>
    public class SKUEntity
    {
        /// <summary>
        /// 商品UID
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        /// <summary>
        /// 企业编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// SPU编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        /// <summary>
        /// 销售价
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string saleprice { get; set; }

        /// <summary>
        /// 商品分类（0、实物，1、服务）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commodityclassify { get; set; }

        /// <summary>
        /// 会员价格1
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv1 { get; set; }

        /// <summary>
        /// 会员价格2
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv2 { get; set; }

        /// <summary>
        /// 会员价格3
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv3 { get; set; }

        /// <summary>
        /// 会员价格4
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv4 { get; set; }

        /// <summary>
        /// 会员价格5
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv5 { get; set; }

        /// <summary>
        /// 会员价格6
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string memberpricelv6 { get; set; }

        /// <summary>
        /// 第一类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specvalue01 { get; set; }

        /// <summary>
        /// 第二类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specvalue02 { get; set; }

        /// <summary>
        /// 第三类规格值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string specvalue03 { get; set; }

        /// <summary>
        /// SKU编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }

        /// <summary>
        /// 规格是否必选（0-否，1-是）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string required { get; set; }

        /// <summary>
        /// 商品状态:1-待售(未开市),2-在售(开市),3-停售(停市),4-作废(已删除)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commoditystatus { get; set; }

        /// <summary>
        /// 上下架状态：1-上架 2-下架，默认下架
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string updownstatus { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pricing { get; set; }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }

        /// <summary>
        /// PLU
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string plu { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }

        /// <summary>
        /// 助记词
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string mnemonic { get; set; }

        /// <summary>
        /// 商品规格种类
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string speclevel { get; set; }

        /// <summary>
        /// 主条码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string barcode { get; set; }

        /// <summary>
        /// 多条码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string extbarcodes { get; set; }

        [SugarColumn(IsNullable = true)]
        public string combineexptype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string currentpriceflag { get; set; }

        [SugarColumn(IsNullable = true)]
        public string selloutnum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitcodesconfig { get; set; }
    }
}
