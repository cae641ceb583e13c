namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 查询终端支付状态响应
    /// </summary>
    public class QueryTerminalStatusResponse
    {
        /// <summary>
        /// 支付（交易）单ticketcode
        /// </summary>
        public string ticketcode { get; set; }

        /// <summary>
        /// 支付订单号
        /// </summary>
        public string apiordercode { get; set; }

        /// <summary>
        /// 是否可退款
        /// </summary>
        public string apicanrefund { get; set; }


        /// <summary>
        /// 订单状态 -2=下单未付款 -1=下单后退款 0=已退款 1=已支付(下单并付款) 2=统一支付中 3=统一支付失败 4=已支付(后付并付款) 5=付款后退款异常(下单后退款，但退款异常)
        /// </summary>
        public string orderstatus { get; set; }

        /// <summary>
        /// 支付场景 如 微信刷卡支付(WEIXIN_MICROPAY) 支付宝刷卡支付(ALY_MICROPAY)(暂时为支付宝)
        /// </summary>
        public string subpaytypecode { get; set; }
        /// <summary>
        /// 支付场景名称 如 微信刷卡支付 支付宝刷卡支付
        /// </summary>
        public string subpaytypename { get; set; }

        /// <summary>
        /// 支付记录中的交易流水号
        /// </summary>
        public string tradeno { get; set; }

        /// <summary>
        /// 微信刷卡支付openid
        /// </summary>
        public string wxopenid { get; set; }

        /// <summary>
        /// 支付宝购买者user_id
        /// </summary>
        public string alibuyerid { get; set; }
    }
}
