namespace FendaTec.Services.Pay.Kerong
{
    /// <summary>
    /// 撤销支付(指令 04)
    /// </summary>
    public class KerongCancelPayRequest
    {
        /// <summary>
        /// 支付订单号
        /// </summary>
        public string OutOrderId { get; set; }

        /// <summary>
        /// 金额(分)
        /// </summary>
        public string Amount { get; set; }
    }
}
