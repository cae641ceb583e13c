/*
 * Describes one commodity line of a bill. The line carries identity codes such as uid, barcode,
 * skucode and spucode, names, category and spec levels, and sale and buy prices. It also holds
 * subtotals and discounts, member price tiers, service and commission settings, and return data.
 * Every property except promotioninfolist is a string, so numbers, flags and values holding
 * several items, such as assistantcodelist, travel as text that readers must parse. billDTO holds
 * a list of these in its commoditys property. The run of fields from membercommissionratio to
 * combineexptype shares its names with CommissionEntity's columns.
 */
using System;

namespace FendaTec.Models
{
    /// <summary>
    /// Has no ORM attributes and no key property.
    /// </summary>
    public class CommoditysDTO
    {
        /// <summary>
        /// uid is a string here, unlike the integer identity uid of BarcodeStyleEntity and
        /// PackFeemanageEntity.
        /// </summary>
        public string uid { get; set; }
        /// <summary>
        /// barcode holds one code, while barcodes further down is a separate string; nothing here
        /// keeps the two in step.
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// billdicsountrate and cmmdtydiscountrate are separate strings; nothing in this class
        /// derives either one from the other or from discounttotal.
        /// </summary>
        public string billdicsountrate { get; set; }
        /// <summary>
        /// cashierid and cashiername also exist on billDTO, so a line can hold its own cashier
        /// values apart from the bill's.
        /// </summary>
        public string cashierid { get; set; }
        public string cashiername { get; set; }
        /// <summary>
        /// children is a string, not a collection type.
        /// </summary>
        public string children { get; set; }
        public string cmmdtydiscountrate { get; set; }
        public string commoditylevel { get; set; }
        public string commoditystatus { get; set; }
        public string discounttotal { get; set; }
        /// <summary>
        /// isPromotionN, isScanGoods and isTaocan are strings, so their values are compared as
        /// text, not as booleans.
        /// </summary>
        public string isPromotionN { get; set; }
        public string isScanGoods { get; set; }
        public string isTaocan { get; set; }
        /// <summary>
        /// memberdiscount, memberpriceflag and memberdiscountprice are independent strings; the
        /// class does not tie them together.
        /// </summary>
        public string memberdiscount { get; set; }
        public string memberpriceflag { get; set; }
        /// <summary>
        /// molinmoney also appears on billDTO, so the name exists at both bill and line level.
        /// </summary>
        public string molinmoney { get; set; }


        /// <summary>
        /// 商品促销信息
        /// </summary>
        public string promotioninfo { get; set; }
        public string ratio { get; set; }
        /// <summary>
        /// The @ prefix makes this a verbatim identifier, so the property's actual name is
        /// required, which is a contextual keyword in newer C#; reflection and serializers see it
        /// without the @.
        /// </summary>
        public string @required { get; set; }

        /// <summary>
        /// 商品服务员列表
        /// </summary>
        public string serviceassistantlist { get; set; }
        public string commodityclassify { get; set; }
        /// <summary>
        /// tradeid and tradename, like ticketcode and saletime below, also exist on billDTO.
        /// </summary>
        public string tradeid { get; set; }
        public string tradename { get; set; }
        public string countcardnums { get; set; }
        public string score { get; set; }
        public string commoditytype { get; set; }
        public string ticketcode { get; set; }
        public string saletime { get; set; }
        public string commodityname { get; set; }
        public string unitcode { get; set; }
        public string unitname { get; set; }
        /// <summary>
        /// 商品单位转换关系
        /// </summary>
        public string unitcodeconfig { get; set; }
        public string unitlevel { get; set; }
        public string salenums { get; set; }
        /// <summary>
        /// buyprice, saleprice, paysaleprice, paysubtotal and subtotal are kept as independent
        /// strings; no relation between them is enforced here.
        /// </summary>
        public string buyprice { get; set; }
        public string saleprice { get; set; }
        public string paysaleprice { get; set; }
        public string paysubtotal { get; set; }
        public string subtotal { get; set; }
        public string commissionprice { get; set; }
        public string brandcode { get; set; }
        public string brandname { get; set; }
        public string categorycode { get; set; }
        public string categoryname { get; set; }
        /// <summary>
        /// canreturnnums and canreturnsubtotal are stored values, not computed from salenums or
        /// subtotal in this class.
        /// </summary>
        public string canreturnnums { get; set; }
        public string canreturnsubtotal { get; set; }


        /// <summary>
        /// 券合计金额
        /// </summary>
        public string coupontotalmoney { get; set; }

        /// <summary>
        /// 积分内卡金额
        /// </summary>
        public string vouchertotalmoney { get; set; }

        public string memberdiscountprice { get; set; }
        public string holediscountprice { get; set; }
        /// <summary>
        /// pricing also appears on StockDetailEntity, together with speclevel and the specname and
        /// specvalue pairs 01 to 03.
        /// </summary>
        public string pricing { get; set; }
        public string memberprice { get; set; }
        public string businessmodel { get; set; }
        public string businessmodelname { get; set; }


        /// <summary>
        /// 抽成比例
        /// </summary>
        public string commissionrate { get; set; }
        public string suppliercode { get; set; }
        public string suppliername { get; set; }
        /// <summary>
        /// The tax rates are strings, so each must be parsed before use and may arrive null or
        /// empty.
        /// </summary>
        public string intaxrate { get; set; }
        public string outtaxrate { get; set; }
        public string dispatchprice { get; set; }
        public string wholesaleprice { get; set; }
        public string commission { get; set; }
        /// <summary>
        /// spucode and skucode share names with columns of the stock entities; zlskucode and
        /// zlspucode further down are separate properties.
        /// </summary>
        public string spucode { get; set; }
        public string mnemonic { get; set; }
        public string skucode { get; set; }
        /// <summary>
        /// The four category levels are stored flat as code and name pairs, category1 to category4,
        /// rather than as a nested structure.
        /// </summary>
        public string category1code { get; set; }
        public string category2code { get; set; }
        public string category3code { get; set; }
        public string category4code { get; set; }
        public string category1name { get; set; }
        public string category2name { get; set; }
        public string category3name { get; set; }
        public string category4name { get; set; }
        /// <summary>
        /// Spec slots 01 to 03 each carry a code, a name and a value. speccode, specvalue and
        /// speclevel without a number are further separate properties.
        /// </summary>
        public string speccode01 { get; set; }
        public string specname01 { get; set; }
        public string specvalue01 { get; set; }
        public string specname02 { get; set; }
        public string speccode02 { get; set; }
        public string specvalue02 { get; set; }
        public string speccode03 { get; set; }
        public string specname03 { get; set; }
        public string specvalue03 { get; set; }
        public string speclevel { get; set; }
        public string season { get; set; }
        public string specvalue { get; set; }
        public string speccode { get; set; }
        /// <summary>
        /// memberpricelv1 to memberpricelv6 are six fixed tiers held beside memberprice; nothing in
        /// this class picks a tier.
        /// </summary>
        public string memberpricelv1 { get; set; }
        public string memberpricelv2 { get; set; }
        public string memberpricelv3 { get; set; }
        public string memberpricelv4 { get; set; }
        public string memberpricelv5 { get; set; }
        public string memberpricelv6 { get; set; }


        /// <summary>
        /// 服务时长
        /// </summary>
        public string servicetime { get; set; }

        /// <summary>
        /// 服务单位
        /// </summary>
        public string serviceunit { get; set; }

        /// <summary>
        /// 项目使用剩余次数（适用于sku）
        /// </summary>
        public string canchecknum { get; set; }

        /// <summary>
        /// 明细编码
        /// </summary>
        public string detailcode { get; set; }

        /// <summary>
        /// 服务员编码
        /// </summary>
        public string serviceassistantcode { get; set; }
        /// <summary>
        /// 服务员姓名
        /// </summary>
        public string serviceassistantname { get; set; }

        /// <summary>
        /// 存储类型：01门店系统02一方系统
        /// </summary>
        public string storagetype { get; set; }

        /// <summary>
        /// zlskucode
        /// </summary>
        public string zlskucode { get; set; }

        /// <summary>
        /// zlspucode
        /// </summary>
        public string zlspucode { get; set; }

        /// <summary>
        /// 券使用规则
        /// </summary>
        public string couponinfo { get; set; }
        /// <summary>
        /// returncode(退货标记：是否退货（0：否，1：是）)
        /// </summary>
        public string returncode { get; set; }

        /// <summary>
        /// 活动折扣
        /// </summary>
        public Object promotioninfolist { get; set; }
        /// <summary>
        /// 组合商品的组合金额
        /// </summary>
        public string combototalmoney { get; set; }

        /// <summary>
        /// 分帐比例
        /// </summary>
        public string commissionratio { get; set; }

        /// <summary>
        /// 抽成金额
        /// </summary>
        public string commissionmoney { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string commoditypic { get; set; }

        /// <summary>
        /// 原产地
        /// </summary>
        public string originplace { get; set; }
        public string discountflag { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string barcodes { get; set; }

        /// <summary>
        /// 是否可赠送积分
        /// </summary>
        public string canscore { get; set; }

        /// <summary>
        /// 商品消费得人民币金额
        /// </summary>
        public string skuconsumecredit { get; set; }

        /// <summary>
        /// 商品消费得的积分
        /// </summary>
        public string skuconsumecreditmoney { get; set; }

        /// <summary>
        /// 整单是否分摊
        /// </summary>
        public string iswholeordershare { get; set; }

        /// <summary>
        /// 是否允许线上结账
        /// </summary>
        public string isallowcredit { get; set; }


        /// <summary>
        /// 售后挑选的组合商品主键(由线上生成)
        /// </summary>
        public string recordid { get; set; }



        /// <summary>
        /// 销售服务卡名称(卡项名称)
        /// </summary>
        public string cardname { get; set; }


        /// <summary>
        /// 规格名(服务卡额度)
        /// </summary>
        public string spec { get; set; }


        /// <summary>
        /// 健康档案其他信息
        /// </summary>
        public string recipelist { get; set; }



        /// <summary>
        /// 标记是否是组合商品（必传(0:不是组合商品 1：是组合商品)）
        /// </summary>
        public string iscombo { get; set; }
        /// <summary>
        /// 优惠劵明细编码
        /// </summary>
        public string discountdetailcode { get; set; }
        /// <summary>
        /// 如果标记是组合商品，此处需要传组合商品的组件信息，不然不能退卡(如果是组合商品，则传递组合商品组成的商品)
        /// </summary>
        public string combocommoditys { get; set; }

        /// <summary>
        /// 真实售价--总金额中应去掉优惠金额(优惠劵 礼品卡等)
        /// </summary>
        public string realprice { get; set; }

        /// <summary>
        /// 销售商品备注
        /// </summary>
        public string remark { get; set; }


        /// <summary>
        /// 会员优惠社区的 佣金比例
        /// </summary>
        public string membercommissionratio { get; set; }

        /// <summary>
        /// 会员优惠社区的 佣金金额
        /// </summary>
        public string membercommissionmoney { get; set; }

        /// <summary>
        /// 0 不需服务员  1需要
        /// </summary>
        public string isneedservice { get; set; }

        /// <summary>
        /// 服务员设置 0 上限值 1 比例
        /// </summary>
        public string servicetype { get; set; }

        /// <summary>
        /// 老会员提成比例
        /// </summary>
        public string memberservicerate { get; set; }

        /// <summary>
        /// 散客提成比例
        /// </summary>
        public string guestservicerate { get; set; }

        /// <summary>
        /// 老会员提成金额
        /// </summary>
        public string memberservicemoney { get; set; }

        /// <summary>
        /// 散客提成金额
        /// </summary>
        public string guestservicemoney { get; set; }

        /// <summary>
        /// 数组类型的服务员信息，如:[{\"assistantcode\":\"uuid\",\"assistantname\":\"柜姐名称\"}]
        /// </summary>
        public string assistantcodelist { get; set; }

        /// <summary>
        /// 商品原售价 pc端传入
        /// </summary>
        public string originalprice { get; set; }


        public string servicecommission { get; set; }

        /// <summary>
        /// 业绩提成比例的说明，pc端传入
        /// </summary>
        public string servicecommissionrate { get; set; }

        /// <summary>
        /// 季节编码 pc端传入
        /// </summary>
        public string seasoncode { get; set; }

        /// <summary>
        /// 季节名字 
        /// </summary>
        public string seasonname { get; set; }

        /// <summary>
        /// 增价单价 pc端 传入
        /// </summary>
        public string increaseprice { get; set; }

        /// <summary>
        /// 有效期，pc端传入
        /// </summary>
        public string validtime { get; set; }

        /// <summary>
        /// 商品是否是朵子商品，pc端传入
        /// </summary>
        public string subgood { get; set; }

        /// <summary>
        /// 商品是否设置库存盘点（stockcheckflag） pc端传入
        /// </summary>
        public string storagemanage { get; set; }

        /// <summary>
        /// 商品销售是否纳入统计 是否统计（0否，1是）enduser 统计 pc端传入
        /// </summary>
        public string statisticsflag { get; set; }


        /// <summary>
        /// attributelist is a string, not a collection type.
        /// </summary>
        public string attributelist { get; set; }


        /// <summary>
        /// 活动商品标识(0否，1是）
        /// </summary>
        public string activitygoods { get; set; }

        /// <summary>
        /// commodityremark is a separate property from remark above; each is set independently.
        /// </summary>
        public string commodityremark { get; set; }

        /// <summary>
        /// combineexptype, like activitygoods, has a same-named column on CommissionEntity.
        /// </summary>
        public string combineexptype { get; set; }
    }
}
