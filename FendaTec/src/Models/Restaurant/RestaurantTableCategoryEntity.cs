/*
 * Stores a category of a shop and branch as a code and a name, with a caller-supplied string id
 * and a creation time held as text.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 菜品分类表
    /// </summary>
    public class RestaurantTableCategoryEntity
    {
        /// <summary>
        /// The id is not an identity column, so each insert needs an id set beforehand.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsNullable = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categorycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categoryname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
    }
}
