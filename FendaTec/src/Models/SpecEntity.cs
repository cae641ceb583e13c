using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A goods specification downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class SpecEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
