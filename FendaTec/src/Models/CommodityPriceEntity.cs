using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A goods price record of the older table set. id is generated on insert.
    /// </summary>
    public class CommodityPriceEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
    }
}
