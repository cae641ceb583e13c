/*
 * Describes one entry in a log of operations on restaurant tables. Each entry ties a shop, branch,
 * table and bill ticket to a single operation with its duration, charge settings, source terminal
 * and creator. The class holds only data. SqlSugar reads its SugarColumn attributes to set up the
 * columns.
 */
using SqlSugar;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// All columns except id are nullable, so a record can be saved with only some fields filled
    /// in.
    /// </summary>
    public class TableOperationRecordsEntity
    {
        /// <summary>
        /// Auto-incremented primary key generated by the database. Leave it unset when inserting.
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        /// <summary>
        /// Shop code. Together with branchcode it places the record in one store.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// Branch code, paired with shopcode.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// 台位号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }
        /// <summary>
        /// 台位名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tablename { get; set; }
        /// <summary>
        /// 账单小票号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }
        /// <summary>
        /// 操作类型：buy开台 setfee结账 logout结束
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string operatetype { get; set; }
        /// <summary>
        /// 操作类型名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string operatename { get; set; }
        /// <summary>
        /// 时长时间这里会是日期或者几小时内时长
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string durationtime { get; set; }
        /// <summary>
        /// 时长秒数
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int durationsecond { get; set; }
        /// <summary>
        /// 账单小票明细号（由账单小票号+开台时间 加米得6位）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string detailcode { get; set; }
        /// <summary>
        /// 计费设置编码，目前一般不用
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargescode { get; set; }
        /// <summary>
        /// 计费方案名称，目前一般不用
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesname { get; set; }
        /// <summary>
        /// A plain nullable string, like createtime. Nothing here fixes its format.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string addtime { get; set; }
        /// <summary>
        /// 本条记录opmsg附加内容
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string content { get; set; }
        /// <summary>
        /// 产生记录的终端来源
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string source { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }
        /// <summary>
        /// 创建记录时的的昵称名称
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createusername { get; set; }
        /// <summary>
        /// 计费类型
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargetype { get; set; }
        /// <summary>
        /// An explicit parameterless constructor, which SqlSugar can use to create instances when
        /// reading rows.
        /// </summary>
        public TableOperationRecordsEntity() { }
    }
}
