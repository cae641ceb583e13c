using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A cashier of the shop downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class CashierEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }
    }
}
