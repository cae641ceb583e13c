namespace FendaTec.Services.Restaurant.Request
{

    /// <summary>
    /// 点餐/保存商品数据请求
    /// </summary>
    public class SaveTableOrderApiRequest: RestaurantApiBaseRequest
    {
        /// <summary>
        /// 商品信息字符串，json格式，格式：{“tableno”:”桌台编码”, “tablename”:”桌台名称”, tableeatnum:”餐位人数”, “commoditys”:[{”brand”:{名称}, “sku”:{名称}, “unit”:{名称}, “number”:{数量}.….].….]}
        /// </summary>
        public string billInfo {get;set;}
        
        /// <summary>
        /// Defaults to main terminal here, because RestaurantApiBaseRequest declares no ismainpos
        /// field of its own.
        /// </summary>
        public string ismainpos { get; set; } = "1";
    }
}
