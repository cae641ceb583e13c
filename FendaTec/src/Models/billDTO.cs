/*
 * Describes one bill: shop and branch codes, cashier, member and assistant data, totals and status
 * strings, return and sale links, and channel details. It also carries lists of commodity lines,
 * pay details and discount details, plus car, booth and goods detail lists. Apart from insertTime,
 * an Int64, every scalar property is a string, so amounts and flags must be parsed by whoever
 * reads them. Every list is null until assigned, so consumers must check before iterating. Names
 * such as ticketcode, saletime, cashierid and molinmoney also appear on CommoditysDTO, so they
 * exist at both bill and line level.
 */
using System;
using System.Collections.Generic;

namespace FendaTec.Models
{
    /// <summary>
    /// Has no SugarColumn attributes and no key property.
    /// </summary>
    public class billDTO
    {
        /// <summary>
        /// insertTime is the only numeric property, a 64-bit integer that is 0 until set.
        /// </summary>
        public Int64 insertTime { get; set; }
        public string allnum { get; set; }
        public string branchcode { get; set; }
        public string cashiertime { get; set; }
        public string changedutycode { get; set; }
        public string credit { get; set; }
        public string creditrules { get; set; }
        public string discountamount { get; set; }
        public string integral { get; set; }
        public string paycard { get; set; }
        public string payname { get; set; }
        /// <summary>
        /// payprice, paytype and payname are single strings on the bill itself, separate from the
        /// paydetails list further down.
        /// </summary>
        public string payprice { get; set; }
        public string paytype { get; set; }
        public string shopcode { get; set; }
        public string ticketpaystatus { get; set; }
        /// <summary>
        /// ticketprice, ticketpaystatus and ticketstatue are free strings; no allowed values are
        /// defined or cross-checked in this class.
        /// </summary>
        public string ticketprice { get; set; }
        public string ticketstatue { get; set; }
        public string username { get; set; }
        public string memberactivecode { get; set; }
        public string groupcode { get; set; }
        public string orderstatus { get; set; }
        /// <summary>
        /// returnflag, returncode, returnorderno and the later saleticketcode and saleorderno are
        /// stored independently; nothing here links a return to its original bill.
        /// </summary>
        public string returnflag { get; set; }
        public string consumerecharge { get; set; }
        public string collection { get; set; }
        public string changemoney { get; set; }
        public string ticketcode { get; set; }
        public string orderno { get; set; }
        public string saletime { get; set; }
        public string tradeid { get; set; }
        public string tradename { get; set; }
        /// <summary>
        /// total, paytotal, collection and changemoney are stored as given; the class does not
        /// compute any of them from another or from the commoditys lines.
        /// </summary>
        public string total { get; set; }
        public string paytotal { get; set; }
        public string memberid { get; set; }
        public string membername { get; set; }
        public string membercode { get; set; }
        public string returncode { get; set; }
        public string returnorderno { get; set; }
        public string cashierid { get; set; }
        public string cashiername { get; set; }
        public string assistantname { get; set; }
        public string assistantcode { get; set; }
        public string commissionprice { get; set; }
        public string remark { get; set; }
        /// <summary>
        /// deviceuniquecode is a separate property from devicecode further down.
        /// </summary>
        public string deviceuniquecode { get; set; }
        public string membercredit { get; set; }
        public string memberno { get; set; }
        public string cardno { get; set; }
        /// <summary>
        /// iscrossbranch and cashtocard are string flags, compared as text.
        /// </summary>
        public string iscrossbranch { get; set; }
        public string cashtocard { get; set; }
        public string molinmoney { get; set; }
        public string consumecreditmoney { get; set; }

        public string memberlevelcode { get; set; }
        public string memberuseable { get; set; }
        public string consumecredit { get; set; }


        /// <summary>
        /// 是否微商城订单
        /// </summary>
        public string whetheronline { get; set; }

        /// <summary>
        /// 订单来源
        /// </summary>
        public string billsource { get; set; }

        /// <summary>
        /// 小票来源设备发生时设备的设备编码
        /// </summary>
        public string devicecode { get; set; }


        /// <summary>
        /// 配送金额
        /// </summary>
        public string deliveryamount { get; set; }

        /// <summary>
        /// 订单品牌
        /// </summary>
        public string orderbrand { get; set; }

        /// <summary>
        /// hascombo is a bill-level string, while each CommoditysDTO line carries its own iscombo
        /// flag.
        /// </summary>
        public string hascombo { get; set; }

        public string membertype { get; set; }

        public string integralrights { get; set; }


        /// <summary>
        /// 商品集合
        /// </summary>
        public List<CommoditysDTO> commoditys { get; set; }
        /// <summary>
        /// 订单支付方式集合
        /// </summary>
        public List<PayDetailEntity> paydetails { get; set; }
        /// <summary>
        /// 订单优惠方式集合
        /// </summary>
        public List<DisCountDetailEntity> discountdetails { get; set; }





        /// <summary>
        /// 权益卡号
        /// </summary>
        public string memberequitycardno { get; set; }
        /// <summary>
        /// 权益卡号
        /// </summary>
        public string equitycardno { get; set; }
        /// <summary>
        /// 权益卡使用次数
        /// </summary>
        public string equityusecount { get; set; }

        /// <summary>
        /// 当使用此属性缓存订单资金账户选项
        /// </summary>
        public string loginbranchgroupcode { get; set; }

        #region add新线上订单接口增加的字段
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string memberlevelname { get; set; }

        /// <summary>
        /// 售后订单号
        /// </summary>
        public string aftersaleorderno { get; set; }

        /// <summary>
        /// 售后订单小票编码
        /// </summary>
        public string aftersaleticketcode { get; set; }

        /// <summary>
        /// 小票换货标记
        /// </summary>
        public string exchangeflag { get; set; }

        /// <summary>
        /// 就餐方式
        /// </summary>
        public string diningway { get; set; }

        /// <summary>
        /// 销售模式或生成方式
        /// </summary>
        public string salesmode { get; set; }

        /// <summary>
        /// 零售类型
        /// </summary>
        public string retailtype { get; set; }

        /// <summary>
        /// 小票包厢详情集合
        /// </summary>
        public List<CarDetailEntity> cardetails { get; set; }

        /// <summary>
        /// 小票摊位详情集合
        /// </summary>
        public List<BoothDetailEntity> boothdetails { get; set; }

        /// <summary>
        /// 零售小票商品详情集合
        /// </summary>
        public List<GoodsDetailEntity> goodsdetails { get; set; }

        /// <summary>
        /// 市场名称
        /// </summary>
        public string marketname { get; set; }

        /// <summary>
        /// 市场编码
        /// </summary>
        public string marketcode { get; set; }

        /// <summary>
        /// 收银员手机号
        /// </summary>
        public string cashiertelephone { get; set; }

        /// <summary>
        /// 直营店编码
        /// </summary>
        public string companyshopcode { get; set; }

        /// <summary>
        /// 市场门店编码
        /// </summary>
        public string marketshopcode { get; set; }

        /// <summary>
        /// 入场门店编码
        /// </summary>
        public string entrybranchcode { get; set; }

        /// <summary>
        /// 销售类型
        /// </summary>
        public string saletype { get; set; }

        /// <summary>
        /// 摊位店铺编码
        /// </summary>
        public string boothshopcode { get; set; }

        /// <summary>
        /// 摊位店铺名称
        /// </summary>
        public string boothshopname { get; set; }

        /// <summary>
        /// 关联销售原小票编码
        /// </summary>
        public string saleticketcode { get; set; }


        /// <summary>
        /// 关联销售原小票单号
        /// </summary>
        public string saleorderno { get; set; }
        /// <summary>
        /// 已退货积分作废 
        /// </summary>
        public string returngoodcredit { get; set; }

        /// <summary>
        /// 取货标签
        /// </summary>
        public string levelcode { get; set; }

        #endregion
    }
}
