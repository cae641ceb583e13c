namespace FendaTec.DTO
{
    /// <summary>
    /// One sellable variant of a product, linked to its parent record through spucode. Every field
    /// is a string, including prices, flags, status codes and timestamps, so consumers must parse
    /// values themselves and handle null or empty text. Fields left unset stay null. The lowercase
    /// property names are kept exactly as written because Newtonsoft.Json uses them as the JSON
    /// keys by default, so renaming a property changes the wire format. The variant chooses up to
    /// three specification dimensions, each as a code/value pair (speccode01/specvalue01 and so
    /// on), with the dimension names in specname01 to specname03. Categories run four levels deep,
    /// each as a code/name pair. Member prices come as six parallel levels, memberpricelv1 to
    /// memberpricelv6, and pay-member prices as another six, paymemberpricelv1 to
    /// paymemberpricelv6. Keep both sets the same length when adding a level. The product kind is
    /// held in commodityclassify, which has no counterpart field in SpuDto.
    /// </summary>
    public class SkuDto
    {

        /// <summary>
        /// 商品ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 商品UID
        /// </summary>
        public string uid { get; set; }
        /// <summary>
        /// 企业编码
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string branchname { get; set; }
        /// <summary>
        /// SPU编码
        /// </summary>
        public string spucode { get; set; }
        /// <summary>
        /// 进货价
        /// </summary>
        public string buyprice { get; set; }
        /// <summary>
        /// 销售价
        /// </summary>
        public string saleprice { get; set; }
        /// <summary>
        /// 配送价
        /// </summary>
        public string dispatchprice { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        public string wholesaleprice { get; set; }
        /// <summary>
        /// 商品分类（0、实物，1、服务）
        /// </summary>
        public string commodityclassify { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createtime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public string updatetime { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string createuser { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string updateuser { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public string ordernum { get; set; }
        /// <summary>
        /// 删除标识
        /// </summary>
        public string del { get; set; }
        /// <summary>
        /// 会员价格1
        /// </summary>
        public string memberpricelv1 { get; set; }
        /// <summary>
        /// 会员价格2
        /// </summary>
        public string memberpricelv2 { get; set; }
        /// <summary>
        /// 会员价格3
        /// </summary>
        public string memberpricelv3 { get; set; }
        /// <summary>
        /// 会员价格4
        /// </summary>
        public string memberpricelv4 { get; set; }
        /// <summary>
        /// 会员价格5
        /// </summary>
        public string memberpricelv5 { get; set; }
        /// <summary>
        /// 会员价格6
        /// </summary>
        public string memberpricelv6 { get; set; }
        /// <summary>
        /// 第一类规格值编码
        /// </summary>
        public string speccode01 { get; set; }
        /// <summary>
        /// 第一类规格值
        /// </summary>
        public string specvalue01 { get; set; }
        /// <summary>
        /// 第二类规格值编码
        /// </summary>
        public string speccode02 { get; set; }
        /// <summary>
        /// 第二类规格值
        /// </summary>
        public string specvalue02 { get; set; }
        /// <summary>
        /// 第三类规格值编码
        /// </summary>
        public string speccode03 { get; set; }
        /// <summary>
        /// 第三类规格值
        /// </summary>
        public string specvalue03 { get; set; }
        /// <summary>
        /// SKU编码
        /// </summary>
        public string skucode { get; set; }
        /// <summary>
        /// 规格是否必选（0-否，1-是）
        /// </summary>
        public string required { get; set; }
        /// <summary>
        /// 商品状态:1-待售(未开市),2-在售(开市),3-停售(停市),4-作废(已删除)
        /// </summary>
        public string commoditystatus { get; set; }
        /// <summary>
        /// 上下架状态：1-上架 2-下架，默认下架
        /// </summary>
        public string updownstatus { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public string pricing { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string categorycode { get; set; }
        /// <summary>
        /// 商品分类名称
        /// </summary>
        public string categoryname { get; set; }
        /// <summary>
        /// PLU
        /// </summary>
        public string plu { get; set; }
        /// <summary>
        /// 有效时间
        /// </summary>
        public string validtime { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityname { get; set; }
        /// <summary>
        /// 助记词
        /// </summary>
        public string mnemonic { get; set; }
        /// <summary>
        /// 第一类分类编码
        /// </summary>
        public string category1code { get; set; }
        /// <summary>
        /// 第二类分类编码
        /// </summary>
        public string category2code { get; set; }
        /// <summary>
        /// 第三类分类编码
        /// </summary>
        public string category3code { get; set; }
        /// <summary>
        /// 第四类分类编码
        /// </summary>
        public string category4code { get; set; }
        /// <summary>
        /// 第一类分类名称
        /// </summary>
        public string category1name { get; set; }
        /// <summary>
        /// 第二类分类名称
        /// </summary>
        public string category2name { get; set; }
        /// <summary>
        /// 第三类分类名称
        /// </summary>
        public string category3name { get; set; }
        /// <summary>
        /// 第四类分类名称
        /// </summary>
        public string category4name { get; set; }
        /// <summary>
        /// 商品规格种类
        /// </summary>
        public string speclevel { get; set; }
        /// <summary>
        /// 第一类规格名称
        /// </summary>
        public string specname01 { get; set; }
        /// <summary>
        /// 第二类规格名称
        /// </summary>
        public string specname02 { get; set; }
        /// <summary>
        /// 第三类规格名称
        /// </summary>
        public string specname03 { get; set; }
        /// <summary>
        /// 会员折扣标志：0-否 1-是
        /// </summary>
        public string memberpriceflag { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        public string brandname { get; set; }
        /// <summary>
        /// 主条码
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// 多条码
        /// </summary>
        public string extbarcodes { get; set; }
        /// <summary>
        /// 最低售价
        /// </summary>
        public string minsaleprice { get; set; }
        /// <summary>
        /// 新平台SKU编码（com.t.base.entity.SPU)
        /// </summary>
        public string zlskucode { get; set; }
        /// <summary>
        /// 第一级支付会员价格
        /// </summary>
        public string paymemberpricelv1 { get; set; }
        /// <summary>
        /// 第二级支付会员价格
        /// </summary>
        public string paymemberpricelv2 { get; set; }
        /// <summary>
        /// 第三级支付会员价格
        /// </summary>
        public string paymemberpricelv3 { get; set; }
        /// <summary>
        /// 第四级支付会员价格
        /// </summary>
        public string paymemberpricelv4 { get; set; }
        /// <summary>
        /// 第五级支付会员价格
        /// </summary>
        public string paymemberpricelv5 { get; set; }
        /// <summary>
        /// 第六级支付会员价格
        /// </summary>
        public string paymemberpricelv6 { get; set; }
    }
}
