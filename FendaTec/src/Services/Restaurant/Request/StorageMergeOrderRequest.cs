using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 合并订单释放库存
    /// </summary>
    public class StorageMergeOrderRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 原始单据的订单号、交易单号
        /// {
        ///     "orderno":"订单号",
        ///     "ticketcode":"交易单号"
        /// }
        /// </summary>
        public List<StorageMergeOrder> originalorderinfo { get; set; }
    }

    /// <summary>
    /// 合并订单
    /// </summary>
    public class StorageMergeOrder
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 交易单号
        /// </summary>
        public string ticketcode { get; set; }
    }
}
