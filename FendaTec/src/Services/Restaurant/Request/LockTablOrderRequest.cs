namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 锁
    /// </summary>
    public class LockTablOrderRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }
    }
}
