/*
 * Base for API requests that fills the app code and shop identifiers at construction, taking them
 * from the logged-in user held by LoginUserManager.
 */
using FendaTec.Manager;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 优管家API请求参数基类
    /// </summary>
    public class RestaurantApiBaseRequest
    {
        /// <summary>
        /// The user entity must be loaded before any subclass is created, since each field is read
        /// from it here; values set later, by an initializer or by JSON, overwrite these.
        /// </summary>
        public RestaurantApiBaseRequest()
        {
            this.appcode = "stableposv5_h5-1";
            access_code = LoginUserManager.Instance.UserEntity.access_code;
            account_id = LoginUserManager.Instance.UserEntity.account_id;
            // mt_shop_id takes the access_code value, not a separate field of the user.
            mt_shop_id = LoginUserManager.Instance.UserEntity.access_code;
        }
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string access_code { get; set; }
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string account_id { get; set; }

        /// <summary>
        /// 客户端应用编码 传：stableposv5_h5-1
        /// </summary>
        public string appcode { get; set; }

        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string mt_shop_id { get; set; }
    }

}
