namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 餐饮订单、支付明细、桌台和并台的状态值
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 支付明细已支付
        /// </summary>
        public const string Ispay_1 = "1";

        /// <summary>
        /// 支付明细:支付成功
        /// </summary>
        public const string PayDetail_OrderStatus_5 = "5";

        /// <summary>
        /// 订单:支付中(部分支付)
        /// </summary>
        public const string PayDetail_OrderStatus_7 = "7";

        /// <summary>
        /// 订单:已完成
        /// </summary>
        public const string PayDetail_OrderStatus_10 = "10";

        /// <summary>
        /// 主单状态(updateMianOrderStatus)
        /// </summary>
        public const string Orderstatus1 = "1";

        /// <summary>
        /// 桌台状态2(待清台)
        /// </summary>
        public const string TableStatus_Status_2 = "2";

        /// <summary>
        /// 桌台状态3(空闲)
        /// </summary>
        public const string TableStatus_Status_3 = "3";

        /// <summary>
        /// 并台已结束
        /// </summary>
        public const string JOINTABLE_STATUS_2 = "2";
    }
}
