namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/购物项保存
    /// </summary>
    public class SaveShopCartRequest : RestaurantBaseRequest
    {
        /// <summary>
        /// 点餐/购物车数据
        /// </summary>
        public string orderdata { get; set; }
        /// <summary>
        /// 点餐/
        /// 取消并台 不传
        /// 未并台 不传
        /// 并台 有值
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 并台后 并台号
        /// </summary>
        public string joincode { get; set; }
    }

}
