using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A bar code of a product (spucode), keyed by uid.
    /// </summary>
    public class BarCodeEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }
    }
}
