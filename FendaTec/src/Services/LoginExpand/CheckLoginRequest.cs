/*
 * Carries the fields of a login check request as plain strings, including flags and IP addresses;
 * nothing here checks them, and any property left unset stays null.
 */
namespace FendaTec.Services.LoginExpand
{
    public class CheckLoginRequest
    {
        public string uuid { get; set; }
        public string deviceid { get; set; }
        public string access_code { get; set; }
        public string mt_shop_id { get; set; }
        public string account_id { get; set; }
        public string platform { get; set; }
        public string cashierrole { get; set; }
        public string maincashierflag { get; set; }
        public string maincashierip { get; set; }
        public string connectedmainip { get; set; }
    }
}
