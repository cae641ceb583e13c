using System.Collections.Generic;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// The cloud's answer to the shop list request: success "1" with one page of shops in data,
    /// otherwise errorCode and errorMsg.
    /// </summary>
    public class ShopResult
    {
        public ShopData data { get; set; }

        public string success { get; set; }

        public string errorCode { get; set; }

        public string errorMsg { get; set; }
    }

    /// <summary>
    /// One page of shops as the cloud sends them; the items are passed to the page unchanged.
    /// </summary>
    public class ShopData
    {
        public int page { get; set; }

        public int pageSize { get; set; }

        public int totalRecords { get; set; }

        public List<object> list { get; set; }
    }
}
