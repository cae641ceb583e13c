using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A goods link downloaded from the cloud, keyed by its cloud id. lessskucode names the linked
    /// SKU and commodityname is filled from the local SKU before saving.
    /// </summary>
    public class LinkEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string lessskucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string commodityname { get; set; }
    }
}
