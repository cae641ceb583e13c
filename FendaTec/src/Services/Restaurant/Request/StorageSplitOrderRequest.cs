using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// commoditys maps each original skucode to the ticketcodes of the new orders. As an object, it
    /// is serialized by its runtime type.
    /// </summary>
    public class StorageSplitOrderRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 分店仓库商品信息
        /// {
        ///     "原始单据的skucode":["新订单的ticketcode1","新订单的ticketcode2"]
        /// }
        /// </summary>
        public object commoditys { get; set; }
        /// <summary>
        ///  分割后的新订单信息
        ///  {
        ///     "orderno":"订单号",
        ///     "ticketcode":"交易单号",
        ///     "saletime":"最后1次经营时间yyyy-MM-dd HH:mm:ss",             
        ///     "commoditys":"仓库商品信息"
        ///  }
        /// </summary>
        public List<StorageSplitOrder> orders { get; set; }

    }

    /// <summary>
    /// One split-off order; saletime uses yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public class StorageSplitOrder
    {
        /// <summary>
        /// 分割出去的订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 分割出去的交易单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 分割出去的最后1次经营时间yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string saletime { get; set; }
        /// <summary>
        /// 仓库商品信息
        /// </summary>
        public object commoditys { get; set; }
    }
}
