using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A pay type of the shop downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class PayTypeEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
