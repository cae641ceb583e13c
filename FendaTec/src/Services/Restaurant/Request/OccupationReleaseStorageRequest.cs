namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 占用释放和库存处理
    /// </summary>
    public class OccupationReleaseStorageRequest
    {
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string access_code { get; set; }
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string account_id { get; set; }
        /// <summary>
        /// 客户端应用编码，便于业务定制
        /// </summary>
        public string appcode { get; set; }
        /// <summary>
        /// 请求品牌的店铺码（与access_code一致）
        /// </summary>
        public string mt_shop_id { get; set; }
        /// <summary>
        /// 交易单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 商家编号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 分店编码
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 单据来源 POS终端 点餐终端
        /// </summary>
        public string billsource { get; set; }
        /// <summary>
        /// 设备编号--note:订单归属门店、品牌、渠道业务，写接入终端的设备编号
        /// </summary>
        public string devicecode { get; set; }
        /// <summary>
        /// 设备唯一标识--note:订单归属门店、品牌、渠道业务，写接入终端的设备唯一标识
        /// </summary>
        public string deviceid { get; set; }
        /// <summary>
        /// 内部交互参数
        /// </summary>
        public string _ctx { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        public string saletime { get; set; }
        /// <summary>
        /// 交易类型： [1] 销售业务 [2] 储值业务 [3] 服务单业务 [4]预约单业务 [5] 购物车业务
        /// </summary>
        public string businesstype { get; set; }
        /// <summary>
        /// 商品信息
        /// </summary>
        public object commoditys { get; set; }
    }
}
