using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 合并订单释放库存
    /// </summary>
    public class StorageMergeOrderApiRequest : RestaurantApiBaseRequest
    {
        /// <summary>
        /// 合并单的订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 合并单的交易单号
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
        /// 原始单据的订单号、交易单号
        /// {
        ///     "orderno":"订单号",
        ///     "ticketcode":"交易单号"
        /// }
        /// </summary>
        public List<StorageMergeOrder> originalorderinfo { get; set; }
    }

}
