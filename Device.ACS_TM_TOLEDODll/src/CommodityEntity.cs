namespace Device.ACS_TM_TOLEDODll
{
    /// <summary>
    /// 实例化数据列表
    /// </summary>
    public class CommodityEntity
    {
        /// <summary>
        /// 商品销售编码(必填)
        /// </summary>
        public string plu { get; set; }

        /// <summary>
        /// 商品条码(必填)
        /// </summary>
        public string barcode { get; set; }

        /// <summary>
        /// 商品价格(必填)
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 商品类型(必填)(ref,fix)
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 品名(选填)(奇数小于等于13位 偶数小于等于26位)
        /// </summary>
        public string commodityName { get; set; }

        /// <summary>
        /// 保质期(选填)
        /// </summary>
        public string indate { get; set; } = "0";

        /// <summary>
        /// 风袋重(选填)
        /// </summary>
        public string tare { get; set; } = "0";
    }
}
