using System.Collections.Generic;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A recipe downloaded from the cloud, keyed by uid; its choices (content) are
    /// RecipesContentEntity rows and are not a column. This is the row-per-recipe table of
    /// RecipesEntityManager, not the recipe-list text kept by the RecipesContext classes under the
    /// same class name.
    /// </summary>
    public class RecipesEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string uid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string recipeid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsIgnore = true)]
        public List<RecipesContentEntity> content { get; set; }
    }
}
