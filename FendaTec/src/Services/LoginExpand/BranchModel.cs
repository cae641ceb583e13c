namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The page's request for the branch list of a shop (toshopcode), passed on to the cloud:
    /// paging, keyword and code or name filters, and the till's cashier role (cashierrole "2" is a
    /// secondary till connected to the main till at connectedmainip).
    /// </summary>
    public class BranchModel
    {
        public string account_id { get; set; }

        public string uid { get; set; }

        public string toshopcode { get; set; }

        public string username { get; set; }

        public string mt_shop_id { get; set; }

        public string access_code { get; set; }

        public string deviceid { get; set; }

        public string page { get; set; }

        public string pageSize { get; set; }

        public string branchkeyword { get; set; }

        public string querybranchcode { get; set; }

        public string querybranchname { get; set; }

        public string cashierrole { get; set; }

        public string maincashierflag { get; set; }

        public string maincashierip { get; set; }

        public string connectedmainip { get; set; }
    }
}
