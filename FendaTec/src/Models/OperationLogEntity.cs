using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// An operation log entry; isUpload "0" marks it as not yet uploaded. id is generated on
    /// insert.
    /// </summary>
    public class OperationLogEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isUpload { get; set; }
    }
}
