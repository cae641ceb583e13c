using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A shop assistant downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class AssistantsEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }
    }
}
