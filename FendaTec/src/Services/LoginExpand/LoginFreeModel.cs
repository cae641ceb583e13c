namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The page's request for a sign-in without password. logintype "phoneLogin" or "yzmLogin"
    /// finds the remembered login by phone (account); "merchant" or "scanLogin" by shopcode and
    /// username. The device and cashier fields are passed on to the branch selection.
    /// </summary>
    public class LoginFreeModel
    {
        public string logintype { get; set; }

        public string account { get; set; }

        public string shopcode { get; set; }

        public string username { get; set; }

        public string deviceuniquecode { get; set; }

        public string devicetype { get; set; }

        public string account_id { get; set; }

        public string access_code { get; set; }

        public string mt_shop_id { get; set; }

        public string cashierrole { get; set; }

        public string maincashierflag { get; set; }

        public string maincashierip { get; set; }

        public string connectedmainip { get; set; }
    }
}
