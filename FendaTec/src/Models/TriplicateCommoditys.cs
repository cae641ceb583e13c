namespace FendaTec.Models
{
    /// <summary>
    /// 三联单商品行。表格列按type取同名属性(区分大小写),下列字段名即内置模板的列
    /// </summary>
    public class TriplicateCommoditys
    {
        public string spucode { get; set; }

        public string barcode { get; set; }

        public string commodityname { get; set; }

        public string specvalue { get; set; }

        public string unitname { get; set; }

        public string saleprice { get; set; }

        public string discountsaleprice { get; set; }

        public string salenums { get; set; }

        public string paysaleprice { get; set; }
    }
}
