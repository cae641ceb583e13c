namespace FendaTec.Models
{
    /// <summary>
    /// 商品表格的一行。TableUtils.ListToDt按属性顺序建列,顺序即
    /// 货号、条形码、商品名称、规格、单位、原价、折后价、数量、小计
    /// </summary>
    public class CommodityTableEntity
    {
        public string spucode { get; set; }

        public string barcode { get; set; }

        public string commodityname { get; set; }

        /// <summary>
        /// 规格,多个以逗号连接
        /// </summary>
        public string specvalue { get; set; }

        public string unitname { get; set; }

        public string saleprice { get; set; }

        public string discountSalePrice { get; set; }

        public string salenums { get; set; }

        public string paysaleprice { get; set; }
    }
}
