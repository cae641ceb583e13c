using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Marks a goods record (uid) as sent to a barcode scale (deviceCode). The shopCode, branchCode
    /// and deviceCode columns are camel-case, unlike the other tables. id is generated on insert.
    /// </summary>
    public class SyncBarcodeScaleEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopCode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchCode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string deviceCode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string uid { get; set; }
    }
}
