namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 获取新开台订单数据结果集
    /// </summary>
    public class GetSendMainPosOrderDetailResponse
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 订单ticketcode
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public string billsource { get; set; }
        /// <summary>
        /// 主机占位ID
        /// </summary>
        public string mainposorderid { get; set; }
        /// <summary>
        /// 总账单结果
        /// </summary>
        public string billInfo { get; set; }

    }
}
