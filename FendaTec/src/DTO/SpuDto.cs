using System.Collections.Generic;

namespace FendaTec.DTO
{
    /// <summary>
    /// Product-level record. Like SkuDto, every scalar field is a string and the lowercase names
    /// double as the default Newtonsoft.Json keys, so a rename breaks the serialized form. Where a
    /// variant holds one chosen value per specification dimension, this record holds the list of
    /// allowed values in specvalues01 to specvalues03, and the dimension names appear here as
    /// specname01 to specname03. Variants are nested in recskulist, which stays null unless it is
    /// filled, so check it before iterating. Pricing appears both as a single memberprice and as
    /// the six member and six pay-member levels shared with SkuDto. The product kind lives in
    /// commoditytype, whose comment gives a 1/2 scheme, while SkuDto uses commodityclassify with a
    /// 0/1 scheme, so map between the two fields explicitly rather than copying one into the other.
    /// The commission flag is likewise described as 1/2 rather than the 0/1 used by the other
    /// flags. Prices, rates, durations and quantities all need parsing before any arithmetic.
    /// </summary>
    public class SpuDto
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
        /// 商品编码
        /// </summary>
        public string spucode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityname { get; set; }
        /// <summary>
        /// 商品图片地址
        /// </summary>
        public string commoditypic { get; set; }
        /// <summary>
        /// 做价
        /// </summary>
        public string buyprice { get; set; }
        /// <summary>
        /// 卖价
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
        /// 会员价
        /// </summary>
        public string memberprice { get; set; }
        /// <summary>
        /// 商品分类编码
        /// </summary>
        public string categorycode { get; set; }
        /// <summary>
        /// 商品分类名称
        /// </summary>
        public string categoryname { get; set; }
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
        /// 是否可以积分 0否1是
        /// </summary>
        public string canscore { get; set; }
        /// <summary>
        /// 可积分数量
        /// </summary>
        public string score { get; set; }
        /// <summary>
        /// 助记符
        /// </summary>
        public string mnemonic { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        public string brandname { get; set; }
        /// <summary>
        /// 品牌编码
        /// </summary>
        public string brandcode { get; set; }
        /// <summary>
        /// 计量单位编码
        /// </summary>
        public string unitcode { get; set; }
        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string unitname { get; set; }
        /// <summary>
        /// 供货商编码
        /// </summary>
        public string suppliercode { get; set; }
        /// <summary>
        /// 供货商名称
        /// </summary>
        public string suppliername { get; set; }
        /// <summary>
        /// 购买规格
        /// </summary>
        public string buyspec { get; set; }
        /// <summary>
        /// 商品状态:1-待售(未开市),2-在售(开市),3-停售(停市),4-作废(已删除)
        /// </summary>
        public string commoditystatus { get; set; }
        /// <summary>
        /// 商品类型1:实物2：服务
        /// </summary>
        public string commoditytype { get; set; }
        /// <summary>
        /// 计价方式(0-件，1-千克 ，2-克,3-斤)
        /// </summary>
        public string pricing { get; set; }
        /// <summary>
        /// 是否有提成 1是2否
        /// </summary>
        public string commission { get; set; }
        /// <summary>
        /// 提成比例
        /// </summary>
        public string commissionratio { get; set; }
        /// <summary>
        /// 提成金额
        /// </summary>
        public string commissionmoney { get; set; }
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
        /// 规格是否必选(0-否，1-是)
        /// </summary>
        public string required { get; set; }
        /// <summary>
        /// 提成比例
        /// </summary>
        public string commissionrate { get; set; }
        /// <summary>
        /// 经营模式
        /// </summary>
        public string businessmodel { get; set; }
        /// <summary>
        /// 经营模式名称
        /// </summary>
        public string businessmodelname { get; set; }
        /// <summary>
        /// 零售进项税率
        /// </summary>
        public string intaxrate { get; set; }
        /// <summary>
        /// 零售销项税率
        /// </summary>
        public string outtaxrate { get; set; }
        /// <summary>
        /// 保质期
        /// </summary>
        public string storagetype { get; set; }
        /// <summary>
        /// 有效时间
        /// </summary>
        public string validtime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 计重PLU
        /// </summary>
        public string plu { get; set; }
        /// <summary>
        /// 商品规格种类
        /// </summary>
        public string speclevel { get; set; }
        /// <summary>
        /// 上下架状态：1-上架 2-下架，默认下架
        /// </summary>
        public string updownstatus { get; set; }
        /// <summary>
        /// 删除状态(0-正常,1已删除)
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
        public string specname01 { get; set; }
        /// <summary>
        /// 第一类可选值
        /// </summary>
        public string specvalues01 { get; set; }
        /// <summary>
        /// 第二类规格值编码
        /// </summary>
        public string speccode02 { get; set; }
        /// <summary>
        /// 第二类规格值
        /// </summary>
        public string specname02 { get; set; }
        /// <summary>
        /// 第二类可选值
        /// </summary>
        public string specvalues02 { get; set; }
        /// <summary>
        /// 第三类规格值编码
        /// </summary>
        public string speccode03 { get; set; }
        /// <summary>
        /// 第三类规格值
        /// </summary>
        public string specname03 { get; set; }
        /// <summary>
        /// 第三类可选值
        /// </summary>
        public string specvalues03 { get; set; }
        /// <summary>
        /// 推荐commoditySku
        /// </summary>
        public List<SkuDto> recskulist { get; set; }
        /// <summary>
        /// 主条码
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// 会员折扣标志：0-否 1-是
        /// </summary>
        public string memberpriceflag { get; set; }
        /// <summary>
        /// 服务时长
        /// </summary>
        public string servicetime { get; set; }
        /// <summary>
        /// 服务时长单位
        /// </summary>
        public string serviceunit { get; set; }
        /// <summary>
        /// 时价标识（0-否 1-是）
        /// </summary>
        public string currentpriceflag { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string originplace { get; set; }
        /// <summary>
        /// 禁止整单打折标识
        /// </summary>
        public string discountflag { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public string ordernum { get; set; }
        /// <summary>
        /// 配方商品信息
        /// </summary>
        public string recipes { get; set; }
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
