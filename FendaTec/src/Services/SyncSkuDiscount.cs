/*
 * Shapes of a SKU discount sync response: SyncSkuDiscountBase carries success and errorMsg and
 * wraps data, whose list holds one SyncSkuDiscountInfo per SKU with its prices, discount, unit
 * level and activity type.
 */
using System.Collections.Generic;

namespace FendaTec.Services
{
    public class SyncSkuDiscountBase
    {
        public string success { get; set; }
        public string errorMsg { get; set; }
        public SyncSkuDiscountData data { get; set; }
    }

    public class SyncSkuDiscountData
    {
        public List<SyncSkuDiscountInfo> list { get; set; }
    }

    public class SyncSkuDiscountInfo
    {
        public string spucode { get; set; }
        public string skucode { get; set; }
        /// <summary>
        /// Prices, discount and unit level are all strings, so callers must parse them.
        /// </summary>
        public string saleprice { get; set; }
        public List<SellingGoods.UnitCodesConfigModel> unitcodesconfig { get; set; }
        public string discount { get; set; }
        public string discountprice { get; set; }
        public string unitlevel { get; set; }
        public string saleactivitytypecode { get; set; }
    }
}
