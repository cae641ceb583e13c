using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A cancelled order waiting to be uploaded: json is the order as JSON and status is "cached"
    /// or "failed" until it is sent. id is generated on insert.
    /// </summary>
    public class CanceledOrderEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string json { get; set; }

        [SugarColumn(IsNullable = true)]
        public string status { get; set; }
    }
}
