namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 修改支付订单为手动支付
    /// </summary>
    public class MarkPayStatusRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 支付id
        /// </summary>
        public string apiordercode { get; set; }

        /// <summary>
        /// 标记支付状态 1已支付 2挂账 3免单 4招待
        /// </summary>
        public string manualpaystatus { get; set; }

        /// <summary>
        /// 交易流水号
        /// </summary>
        public string tradeno { get; set; }

        /// <summary>
        /// 点餐/备注
        /// </summary>
        public string remarks { get; set; }


        /// <summary>
        /// 支付方式付款 传paycash 实际付款 合计和付款前端传字段为paycash
        /// </summary>
        public string paytype { get; set; }
    }
}
