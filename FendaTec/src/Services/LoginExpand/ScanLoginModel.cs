/*
 * Plain data holders for scan-code login, with every property a string. ScanLoginModel gathers the
 * shop, user, password, device and cashier details. ScanLoginResult wraps the outcome with error
 * fields and a ShopLogin payload of shop, branch and access-code values. None of the classes
 * contain logic.
 */
namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 扫码登录用的用户名密码模型
    /// </summary>
    public class ScanLoginModel {

        public string shopcode { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string devicetype { get; set; }

        public string deviceuniquecode { get; set; }

        public string cashierrole { get; set; }

        public string maincashierflag { get; set; }

        public string maincashierip { get; set; }

        public string connectedmainip { get; set; }

    }

    public class ShopLogin
    {
        public string mt_shop_id { get; set; }

        //店铺分店状态
        public string singlebranch { get; set; }

        public string branchcode { get; set; }

        public string access_code { get; set; }
    }

    /// <summary>
    /// 扫码登录结果
    /// </summary>
    public class ScanLoginResult
    {
        /// <summary>
        /// Stays null until something assigns it, so a result can exist without shop data.
        /// </summary>
        public ShopLogin data { get; set; }

        /// <summary>
        /// This is a string rather than a bool, so success can only be checked by comparing its
        /// text.
        /// </summary>
        public string success { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public string errorCode { get; set; }

        /// <summary>
        /// 错误原因
        /// </summary>
        public string errorMsg { get; set; }
    }
}
