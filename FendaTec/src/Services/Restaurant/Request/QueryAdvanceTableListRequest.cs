namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 查询预约中的桌台
    /// </summary>
    public class QueryAdvanceTableListRequest : RestaurantBaseRequest
    {

        /// <summary>
        /// Query window bounds as strings; their format is not checked before sending.
        /// </summary>
        public string starttime { get; set; }
        public string endtime { get; set; }
        /// <summary>
        /// 状态 0=预约中 2=已到店 3=已取消 4已失效
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 查询参数
        /// </summary>
        public string guestTel { get; set; }
        /// <summary>
        /// 查询方式  0 联系人 1 电话 2 桌台
        /// </summary>
        public string queryType { get; set; }
    }
}
