using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// API-side variant of StorageSplitOrderRequest. Shop and branch fields are declared here
    /// because RestaurantApiBaseRequest lacks them, and they stay empty until the caller sets them.
    /// </summary>
    public class StorageSplitOrderApiRequest : RestaurantApiBaseRequest
    {
        /// <summary>
        /// 获取商品库存的原始单据的订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 获取商品库存的原始单据的交易单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 订单归属的所操作的当前登录用户的分店编码
        /// </summary>
        public string loginuserbranchcode { get; set; }
        /// <summary>
        /// 订单归属的所操作的当前登录用户的分店名称
        /// </summary>
        public string loginuserbranchname { get; set; }
        /// <summary>
        /// 分店仓库商品信息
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
}
