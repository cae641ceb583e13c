using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A supplier of the shop downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class SupplierEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
