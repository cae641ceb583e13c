using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The single receipt printer setting of the older printer code; tailline is the number of
    /// blank lines fed after a ticket, as text. id is generated on the first save; later saves
    /// update that row.
    /// </summary>
    public class PrinterConfigEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string printerType { get; set; }

        [SugarColumn(IsNullable = true)]
        public string printerName { get; set; }

        [SugarColumn(IsNullable = true)]
        public string deviceId { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tailline { get; set; }
    }
}
