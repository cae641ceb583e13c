using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A shift data record of the older table set. id is generated on insert.
    /// </summary>
    public class DutyDataEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
    }
}
