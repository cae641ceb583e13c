/*
 * Records the tables joined in one reservation merge. Rows sharing a joincode form one merge,
 * joinno orders the tables within it, and joinstatus tracks whether the merge succeeded.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 预约并台
    /// </summary>
    public class AdvanceJoinTableEntity
    {
        /// <summary>
        /// The attribute marks this identity key nullable, but the int property itself can never
        /// hold null.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 本次并台码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string joincode { get; set; }

        /// <summary>
        /// 并台桌台的序号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int joinno { get; set; }

        /// <summary>
        /// 并台状态，默认0，1-并台成功
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string joinstatus { get; set; }

        /// <summary>
        /// The creation time is kept as text, unlike the DateTime columns of the handover tables.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
    }
}
