/*
 * Plain data classes with public get/set properties and no logic: a shop-selection request with
 * account, shop and device fields, a reply that wraps shop details, and an online-check reply.
 * Both replies share one envelope shape of data, success, errorCode and errorMsg.
 */
namespace FendaTec.Services.LoginExpand
{
    public class SelectShopModel
    {
        public string account_id { get; set; }
        public string toshopcode { get; set; }
        public string deviceuniquecode { get; set; }
        public string devicetype { get; set; }
        public string cashierrole { get; set; }
        public string maincashierflag { get; set; }
        public string maincashierip { get; set; }
        public string connectedmainip { get; set; }
    }

    public class SelectShopData
    {
        public string mt_shop_id { get; set; }
        public string singlebranch { get; set; }
        public string access_code { get; set; }
        public string regiesterinfo { get; set; }
        public string branchcode { get; set; }
    }

    public class SelectShopResult
    {
        public SelectShopData data { get; set; }
        /// <summary>
        /// This is a string, not a bool, so callers must test its text.
        /// </summary>
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }
    public class OnlineCheckData
    {
        public string status { get; set; }
        public string errorMsg { get; set; }
    }

    public class OnlineCheckRoot
    {
        /// <summary>
        /// An errorMsg appears both here inside data and on the envelope itself.
        /// </summary>
        public OnlineCheckData data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }

}
