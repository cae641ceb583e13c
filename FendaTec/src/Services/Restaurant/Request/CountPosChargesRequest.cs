namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 结算时折扣计算
    /// </summary>
    public class CountPosChargesRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 点餐/附加code
        /// </summary>
        public string chargesCode { get; set; }
        /// <summary>
        /// 点餐/订单开始时间
        /// </summary>
        public string orderStartTime { get; set; }
        /// <summary>
        /// 点餐/订单结束时间
        /// </summary>
        public string orderEndTime { get; set; }
        /// <summary>
        /// 点餐/用餐人数
        /// </summary>
        public string eatnum { get; set; }
        /// <summary>
        /// 点餐/会员价需要传入会员等级
        /// </summary>
        public string levelcode { get; set; }
        /// <summary>
        /// 点餐/会员价需要传入截流会员号
        /// </summary>
        public string memberno { get; set; }
        /// <summary>
        /// 点餐/会员门店编码
        /// </summary>
        public string membershopcode { get; set; }
        #region 归属详情编码

        /// <summary>
        ///  //归属号
        /// </summary>
        /// <value>The detailcode.</value>
        public string detailcode { get; set; }
        #endregion
        #region 计入包房折扣

        /// <summary>
        ///  //是否计入包
        /// </summary>
        public string roomdiscount { get; set; }
        #endregion

        #region 终端下单后还是抓单后计算折扣
        /// <summary>
        /// 是否终端下单后计算折扣 1是 0抓取来的
        /// </summary>
        public string iscurrent { get; set; }
        #endregion

    }
}
