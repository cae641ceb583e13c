using SqlSugar;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// Each row records one pause or resume of billing on a room bill, matched by ticketcode. id is
    /// an identity column filled by the database, so leave it unset when inserting. Columns without
    /// IsNullable = true are created as non-null when the table is generated from this class, so
    /// give them values on insert.
    /// </summary>
    public class TableBillPausesTimeEntity
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        [SugarColumn(IsNullable = true,IsPrimaryKey = true,IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 包房小票号
        /// </summary>
        [SugarColumn(IsNullable =true)]
        public string ticketcode { get; set; }
        /// <summary>
        /// 暂停/恢复开始时间
        /// </summary>
        public string starttime { get; set; }
        /// <summary>
        /// 暂停/恢复结束时间(暂停操作的结束时间取account表中的结束时间)
        /// </summary>
        public string endtime { get; set; }
        /// <summary>
        /// 包房暂停计费时长(秒)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string pausestime { get; set; }
        /// <summary>
        /// 暂停时有实际结束时间，(开始与结束)这个结束时间必须是跟在单条暂停记录后由服务器生成的结束时间，但由下一条暂停开始时这个结束时间永远=暂停开始时间。
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string eendtime { get; set; }
        /// <summary>
        /// 暂停状态(1:暂停 2:恢复)
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }
        /// <summary>
        /// 包房暂停/恢复次数
        /// </summary>
        public string pausestimes { get; set; }
        /// <summary>
        /// 包房暂停/恢复来源(PC、开放平台)
        /// </summary>
        public string orderterminal { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [SugarColumn(IsNullable =true)]
        public string updatetime { get; set; }

        /// <summary>
        /// Keep a parameterless constructor for the ORM to build rows.
        /// </summary>
        public TableBillPausesTimeEntity() { }
    }
}
