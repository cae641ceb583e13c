namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/切换桌台
    /// </summary>
    public class QueryTableOrderRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 桌通号
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 并台号
        /// </summary>
        public string joincode { get; set; }
    }
}
