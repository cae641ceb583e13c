using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 自有平台-检查实时库存请求
    /// </summary>
    public class CheckQuerySaleRequest
    {
      
        /// <summary>
        /// 销售门店编码
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 销售分店编码
        /// </summary>
        public string salebranchcode { get; set; }
        /// <summary>
        /// 分店转单据所属门店编码  
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 自有平台-检查实时库存订单信息
        /// </summary>
        public List<CheckQuerySaleOrderInfo> orderInfo { get; set; }
    }

    /// <summary>
    /// 自有平台-检查实时库存订单信息
    /// </summary>
    public class CheckQuerySaleOrderInfo
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string skucode { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public string unitcode { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public string amount { get; set; }
    }

}
