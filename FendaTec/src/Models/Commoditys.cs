namespace FendaTec.Models
{
    /// <summary>
    /// 小票上的商品行,均为字符串
    /// </summary>
    public class Commoditys
    {
        public string spucode { get; set; }

        public string barcode { get; set; }

        public string commodityname { get; set; }

        public string specvalue01 { get; set; }

        public string specvalue02 { get; set; }

        public string specvalue03 { get; set; }

        public string unitname { get; set; }

        public string saleprice { get; set; }

        public string discountSalePrice { get; set; }

        public string salenums { get; set; }

        public string paysaleprice { get; set; }
    }
}
