using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// A remark for a whole-order free item, keyed by guid.
    /// </summary>
    public class WholeFreeRemarkEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true)]
        public string guid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// The remark text, named like the whole-bill remark's (BillRemarkEntity.remark).
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string remark { get; set; }
    }
}
