using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One choice of a recipe (recipeid), keyed by uid.
    /// </summary>
    public class RecipesContentEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string recipeid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
