namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/转台
    /// </summary>
    public class CancelBillingRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 指定转移的桌号
        /// </summary>
        public string tableno { get; set; }

        /// <summary>
        /// 桌台名称桌台名称
        /// </summary>
        public string totablename { get; set; }

        /// <summary>
        /// 点餐/二期 下单终端
        /// </summary>
        public string ordermsgtype { get; set; }

        /// <summary>
        /// 取消单据的原因
        /// </summary>
        public string cancelremark { get; set; }

        /// <summary>
        /// Operator and cashier details are plain strings that the base constructor never fills, so
        /// the caller must set them.
        /// </summary>
        public string username { get; set; }
        public string cashierid { get; set; }
        public string cashiername { get; set; }
        public string cashiertelephone { get; set; }
    }
}
