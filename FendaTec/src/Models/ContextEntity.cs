using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The single row of till context: the shop code and the saved settings of the older device
    /// code (ticket, label, network and label-scale printers, barcode scale and style, scale) as
    /// text. id is generated on the first save; later saves update that row.
    /// </summary>
    public class ContextEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string gprint { get; set; }

        [SugarColumn(IsNullable = true)]
        public string BJQprint { get; set; }

        [SugarColumn(IsNullable = true)]
        public string NetPrintSetting { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcodeScale { get; set; }

        [SugarColumn(IsNullable = true)]
        public string barcodeStyle { get; set; }

        [SugarColumn(IsNullable = true)]
        public string scale { get; set; }
    }
}
