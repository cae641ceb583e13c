namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The page's request for the shop list of a signed-in account, passed on to the cloud:
    /// paging, keyword and code or name filters, and the till's cashier role (cashierrole "2" is a
    /// secondary till connected to the main till at connectedmainip).
    /// </summary>
    public class GetShopModel
    {
        public string account_id { get; set; }

        public string mt_shop_id { get; set; }

        public string uid { get; set; }

        public string page { get; set; }

        public string pageSize { get; set; }

        public string shopkeyword { get; set; }

        public string queryshopcode { get; set; }

        public string queryshopname { get; set; }

        public string cashierrole { get; set; }

        public string maincashierflag { get; set; }

        public string maincashierip { get; set; }

        public string connectedmainip { get; set; }
    }
}
