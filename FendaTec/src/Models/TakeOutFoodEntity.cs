using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A take-out setting; value holds the setting as text. id is generated on insert.
    /// </summary>
    public class TakeOutFoodEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string value { get; set; }
    }
}
