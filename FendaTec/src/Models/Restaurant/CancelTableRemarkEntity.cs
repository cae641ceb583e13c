/*
 * Stores the preset reasons offered for an early checkout, one remark text per row, scoped to a
 * shop and branch, with a database-generated id.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 提前结账原因表
    /// </summary>
    public class CancelTableRemarkEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string remark { get; set; }
    }
}
