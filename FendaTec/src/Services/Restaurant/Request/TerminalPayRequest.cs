namespace FendaTec.Services.Restaurant.Request
{

    /// <summary>
    /// 终端支付
    /// </summary>
    public class TerminalPayRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 支付记录中的订单号 微信传入transaction_id 支付宝传入out_trade_no
        /// </summary>
        public string apiordercode { get; set; }
        /// <summary>
        /// 付款码
        /// </summary>
        public string authcode { get; set; }
        /// <summary>
        /// 支付类型编码 如 微信刷卡支付(WEIXIN_MICROPAY) 支付宝刷卡支付(ALY_MICROPAY)
        /// </summary>
        public string paytypecode { get; set; }
        /// <summary>
        /// 支付类型名称 如 微信刷卡支付 支付宝刷卡支付
        /// </summary>
        public string paytypename { get; set; }
        /// <summary>
        /// 是否发送短信通知用户 1是 0不发送
        /// </summary>
        public string smsnotifiyflag { get; set; }
        /// <summary>
        /// 智掌柜通知手机号
        /// </summary>
        public string telephone { get; set; }
        /// <summary>
        /// 码类型colorcode:彩虹码juheqian:聚合支付1200:音收
        /// </summary>
        public string codetype { get; set; }
        /// <summary>
        /// 点餐/单据来源（java）
        /// </summary>
        public string billsource { get; set; }
        /// <summary>
        /// 点餐/业务编号
        /// </summary>
        public string businesscode { get; set; }
        /// <summary>
        /// 点餐/业务来源
        /// </summary>
        public string businessorigin { get; set; }
        /// <summary>
        /// 点餐/是否快捷 0表示正常点餐 1表示快捷
        /// </summary>
        public string fastflag { get; set; }
        /// <summary>
        /// 点餐/支付金额
        /// </summary>
        public string payamount { get; set; }
        /// <summary>
        /// 点餐/支付金额总和
        /// </summary>
        public string paytotal { get; set; }
        /// <summary>
        /// 点餐/设备唯一标识(传设备任意唯一标识)
        /// </summary>
        public string deviceuniquecode { get; set; }
        /// <summary>
        /// 点餐/交易业务编号
        /// 传1:会员充值
        /// 传2:点餐支付
        /// </summary>
        public string tradetype { get; set; }
        /// <summary>
        /// 点餐/会员等级名称
        /// </summary>
        public string levelname { get; set; }
        /// <summary>
        /// 点餐/会员编号
        /// </summary>
        public string memberid { get; set; }
        /// <summary>
        /// 点餐/会员编号
        /// </summary>
        public string memberno { get; set; }
        /// <summary>
        /// 点餐/会员姓名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 支付方式付款
        /// </summary>
        public string paytype { get; set; }
        /// <summary>
        /// 实付金额
        /// </summary>
        public string molinmoney { get; set; }
        /// <summary>
        /// 找零
        /// </summary>
        public string changemoney { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string familiarcustomersphone { get; set; }
        /// <summary>
        /// 优无忧对账参数
        /// </summary>
        public string guidtor { get; set; }
        /// <summary>
        /// 优惠信息 优惠券；首单减免
        /// </summary>
        public string couponinfor { get; set; }
        /// <summary>
        /// 支付状态描述	
        /// </summary>
        public string paydetail { get; set; }
        /// <summary>
        /// 是否为预支付（点餐二期预支付）
        /// </summary>
        public string isprepay { get; set; }
        /// <summary>
        /// 冲正标记 cancel=取消订单 withdraw=退款/退货 offset=冲正单
        /// </summary>
        public string salebilloffsetflag { get; set; }

        /// <summary>
        /// 点餐/点餐取消支付传取消单号（优管家API返回的apiordercode）
        /// </summary>
        public string cancelapiordercode { get; set; }

    }
}
