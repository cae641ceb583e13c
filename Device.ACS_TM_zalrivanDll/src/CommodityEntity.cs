namespace Device.ACS_TM_zalrivanDll
{
    /// <summary>
    /// 商品实体
    /// </summary>
    public class CommodityEntity
    {
        /// <summary>
        /// plu号码
        /// </summary>
        public string plu { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string barcode { get; set; }

        /// <summary>
        /// 有效时间  以Hour为单位的保质期
        /// </summary>
        public string indate { get; set; } = "0";

        /// <summary>
        /// 商品价格
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 去皮重量
        /// </summary>
        public string tare { get; set; } = "0";

        /// <summary>
        /// This is passed through Convert.ToInt32 and written as hex, so it must be a decimal
        /// integer string. A null value becomes 0.
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityName { get; set; }
    }
}
