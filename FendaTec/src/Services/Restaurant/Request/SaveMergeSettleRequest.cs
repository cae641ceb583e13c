namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 合桌确认结算请求
    /// </summary>
    public class SaveMergeSettleRequest
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string ticketcode { get; set; }
        /// <summary>
        /// 桌号
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 商品信息(主单数据,与查询桌散单返回结构一致)
        /// </summary>
        public string billInfo { get; set; }
        /// <summary>
        /// 交易类型： [1] 销售业务 [2] 储值业务 [3] 服务单业务 [4]预约单业务 [5] 购物车业务
        /// </summary>
        public string businesstype { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        public string saletime { get; set; }
        /// <summary>
        /// 商品信息
        /// </summary>
        public object commoditys { get; set; }
        /// <summary>
        /// 点餐/二期 第三方对接下单的下单终端
        /// </summary>
        public string ordermsgtype { get; set; }
    }
}
