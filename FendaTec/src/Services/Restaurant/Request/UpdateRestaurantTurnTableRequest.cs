namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/桌台转台
    /// </summary>
    public class UpdateRestaurantTurnTableRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 转移的原始桌号fromtableno
        /// </summary>
        public string fromtableno { get; set; }

        /// <summary>
        /// 转移的目标桌号 totableno
        /// </summary>
        public string totableno { get; set; }

        /// <summary>
        /// MM-dd HH:mm 下单终端收银新单判断标识
        /// </summary>
        public string orderStartTime { get; set; }
    }
}
