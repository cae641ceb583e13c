namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 点餐/保存商品数据请求
    /// </summary>
    public class SaveTableOrderRequest: RestaurantBaseRequest
    {
        /// <summary>
        /// 桌台号
        /// </summary>
        public string tableno { get; set; }
        /// <summary>
        /// 点餐/商品信息
        ///商品信息字符串，json格式
        ///格式：{“tableno”:”桌台编码”, “tablename”:”桌台名称”, tableeatnum:”餐位人数”, “commoditys”:[{”brand”:{名称}, “sku”:{名称}, “unit”:{名称}, “number”:{数量}.….].….]}
        /// </summary>
        /// <value>The bill information.</value>
        public string billInfo {get;set;}
        /// <summary>
        /// 点餐/是否是4G点餐 4G点餐传1
        /// </summary>
        public string is4GOrder { get; set; }
    }
}
