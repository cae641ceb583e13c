/*
 * Lists the reasons a dine-in dish can be returned, per shop and branch. Each reason has a code, a
 * display name, a sort number, an origin and its creator.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 堂食退菜原因表
    /// </summary>
    public class RefundReasonEntity
    {
        /// <summary>
        /// Unlike most entities here, the key is a string and not an identity column, so the caller
        /// has to supply a unique id before inserting.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsNullable = true)]
        public string id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 退菜原因编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string returncode { get; set; }

        /// <summary>
        /// 原因名
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string returncodename { get; set; }

        /// <summary>
        /// 序号，用于排序
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ordernum { get; set; }

        /// <summary>
        /// 添加方式：1-默认；2-手动；
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string source { get; set; }

        /// <summary>
        /// The creator and creation time are plain text.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createuser { get; set; }

        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
    }
}
