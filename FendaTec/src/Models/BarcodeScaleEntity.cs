using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A barcode scale record of the older table set. id is generated on insert.
    /// </summary>
    public class BarcodeScaleEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
    }
}
