using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A member downloaded from the cloud, keyed by its cloud id.
    /// </summary>
    public class MemberEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }
    }
}
