/*
 * Property-only classes for a QR code generation call: a request of device, shop, account,
 * platform and cashier fields, and a result that nests a data object holding a uuid beside success
 * and error fields.
 */
namespace FendaTec.Services.LoginExpand
{
    public class GenerateqrCodeRequest
    {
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

    public class GenerateqrCodeData
    {
        public string uuid { get; set; }
    }

    public class GenerateqrCodeResult
    {
        public GenerateqrCodeData data { get; set; }

        /// <summary>
        /// Success is a string rather than a bool, so callers must compare its text to tell success
        /// from failure.
        /// </summary>
        public string success { get; set; }

      

        public string errorCode { get; set; }

       

        public string errorMsg { get; set; }


    }
}
