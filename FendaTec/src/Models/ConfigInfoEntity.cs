using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A key and value pair of local settings and flags, keyed by key, so saving a key again
    /// replaces its value.
    /// </summary>
    public class ConfigInfoEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string key { get; set; }

        [SugarColumn(IsNullable = true)]
        public string value { get; set; }
    }
}
