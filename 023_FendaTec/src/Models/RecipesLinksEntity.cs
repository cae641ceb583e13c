using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Links a recipe (recipeid) to a product (spucode), keyed by uid.
    /// </summary>
    public class RecipesLinksEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string recipeid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
    }
}
