using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One goods record as sent to a barcode scale. Every value is text: type "0" is sold by piece
    /// and "1" by weight, indate is the shelf life in days and tare the tare weight. Not a table of
    /// the current code; the older table check still creates it.
    /// </summary>
    public class PluMessageEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string plu { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string price { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commodityName { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commoditycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string type { get; set; }

        [SugarColumn(IsNullable = true)]
        public string indate { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tare { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitcodesconfig { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitlevel { get; set; }

        [SugarColumn(IsNullable = true)]
        public string unitcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }
    }
}
