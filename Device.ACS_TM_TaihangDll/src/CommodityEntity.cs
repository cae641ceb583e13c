namespace Device.ACS_TM_TaihangDll
{
    /// <summary>
    /// 商品实体类
    /// </summary>
    public class CommodityEntity
    {
       /// <summary>
        /// 销售类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string plu { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        public string barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string commodityName { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 保鲜期
        /// </summary>
        public string indate { get; set; } = "0";
        /// <summary>
        /// 皮重
        /// </summary>
        public string tare { get; set; } = "0";
    }
}
