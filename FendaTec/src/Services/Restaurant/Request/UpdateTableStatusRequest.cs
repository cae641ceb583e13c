namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 解/锁台
    /// </summary>
    public class UpdateTableStatusRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }

        /// <summary>
        /// 桌位状态,0解台,1锁(联系客服处可获取详情)
        /// </summary>
        public string appointmentStatus { get; set; }
    }
}
