namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// Has no base class, so shopcode and branchcode are not taken from the login and must be set
    /// by the caller.
    /// </summary>
    public class SaleBillOffsetRequest
    {
        /// <summary>
        /// 原订单订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 原订单订单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 新订单交易单号
        /// </summary>
        public string newticketcode { get; set; }
        /// <summary>
        /// 冲正原因
        /// </summary>
        public string offsetreason { get; set; }
        /// <summary>
        /// 分店编码
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 商家编码
        /// </summary>
        public string shopcode { get; set; }

    }
}
