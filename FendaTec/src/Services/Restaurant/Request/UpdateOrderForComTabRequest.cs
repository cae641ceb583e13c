namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 桌台转台 退菜流程
    /// </summary>
    public class UpdateOrderForComTabRequest
    {
        /// <summary>
        /// 原单交易单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 新单交易单号
        /// </summary>
        public string newticketcode { get; set; }
    }
}
