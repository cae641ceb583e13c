using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A bar code of a goods record of the older commodity tables, linked by commoditycode. id is
    /// generated on insert.
    /// </summary>
    public class BarCodeEntity2
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commoditycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcode { get; set; }
    }
}
