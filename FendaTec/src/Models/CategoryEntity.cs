using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A goods category downloaded from the cloud, keyed by its cloud id. level is 1 to 4 as text
    /// and category1code to category3code name the ancestors; isshow "0" hides the category.
    /// </summary>
    public class CategoryEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string categorycode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string level { get; set; }

        [SugarColumn(IsNullable = true)]
        public string category1code { get; set; }

        [SugarColumn(IsNullable = true)]
        public string category2code { get; set; }

        [SugarColumn(IsNullable = true)]
        public string category3code { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isshow { get; set; }
    }
}
