using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A processed-goods record. id is generated on insert.
    /// </summary>
    public class ProcessCommodityEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
    }
}
