using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// One shift of a cashier: creattime (spelled so) is when it started and endtime stays empty
    /// until the hand-over. id is generated on insert.
    /// </summary>
    public class DutyRecordEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 操作用户ID
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string userid { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string creattime { get; set; }

        /// <summary>
        /// 接班时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string endtime { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string fullname { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchname { get; set; }
    }
}
