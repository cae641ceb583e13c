using FendaTec.Manager;

namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    ///优管家网络接口请求--基类
    /// </summary>
    public class RestaurantBaseRequest
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public RestaurantBaseRequest()
        {
            this.appcode = "stableposv5_h5-1";
            // Every field below is read from the current login. If UserEntity is null, these reads
            // throw and no request can be built.
            access_code = LoginUserManager.Instance.UserEntity.access_code;
            account_id = LoginUserManager.Instance.UserEntity.account_id;
            // mt_shop_id takes access_code rather than a separate login field, so the two match
            // after construction.
            mt_shop_id = LoginUserManager.Instance.UserEntity.access_code;
            // Defaults to main terminal; a caller can overwrite it after construction.
            ismainpos = "1";
            // Shop and branch always start as the logged-in user's; pageSize starts at 0 and page
            // at 1.
            shopcode = LoginUserManager.Instance.UserEntity.shopcode;
            branchcode = LoginUserManager.Instance.UserEntity.branchcode;
        }

        /// <summary>
        /// 客户端应用编码 传：stableposv5_h5-1
        /// </summary>
        public string appcode { get; set; }
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string access_code { get; set; }
        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string account_id { get; set; }

        /// <summary>
        /// 请求品牌的店铺码
        /// </summary>
        public string mt_shop_id { get; set; }

        /// <summary>
        /// 是否为主终端（POS终端） 1是主终端，0非主终端
        /// </summary>
        public string ismainpos { get; set; }

        /// <summary>
        /// 商家编码
        /// </summary>
        public string shopcode { get; set; }

        /// <summary>
        /// 分店编码
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string deviceid { get; set; }
        /// <summary>
        /// 设备编码
        /// </summary>
        public string devicecode { get; set; }
        /// <summary>
        /// 交易单号
        /// </summary>
        public string ticketcode { get; set; }

        /// <summary>
        /// 客户端平台类型 点餐：ios/android/wechat POS:win
        /// </summary>
        public string platform { get; set; }
        
        /// <summary>
        /// 页大小
        /// </summary>
        public int pageSize { get; set; }

        /// <summary>
        /// 当前页
        /// </summary>
        public int page { get; set; } = 1;
    }
}
