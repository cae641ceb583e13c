/*
 * Holds one table reservation: the reserved table, when it should open, who booked it and for how
 * many, through which channel, which operator entered it, and its status over the reservation's
 * life. reservecode identifies the reservation, and tableno and tablename name the table. Every
 * column except id is a nullable string, including times, the minimum spend and the head counts,
 * so any comparison against the reservation window or spend has to parse these values first.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 预约表
    /// </summary>
    public class AdvanceTableEntity
    {
        /// <summary>
        /// The database generates this identity key on insert.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        /// <summary>
        /// 预约码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string reservecode { get; set; }

        /// <summary>
        /// The table is stored by both number and name, so the reservation keeps the name it was
        /// booked under.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tablename { get; set; }

        /// <summary>
        /// 预约开台时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string advanceStarttime { get; set; }

        /// <summary>
        /// 预约结束开台时间（预留字段）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string advanceEndtime { get; set; }

        /// <summary>
        /// 本次预约状态：1-正常有效（没到30分钟）2-预约过期（30分钟没来开台）3-预约完成（已经开台） 4-取消预约
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }

        /// <summary>
        /// guest, guestTel, guestNum and eatnum describe the booking party, and the two counts are
        /// separate text columns.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guest { get; set; }

        [SugarColumn(IsNullable = true)]
        public string guestTel { get; set; }

        [SugarColumn(IsNullable = true)]
        public string guestNum { get; set; }

        [SugarColumn(IsNullable = true)]
        public string eatnum { get; set; }

        /// <summary>
        /// The remark is free text with no length or format rule in this type.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string remark { get; set; }

        /// <summary>
        /// 最低消费金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string minPay { get; set; }

        /// <summary>
        /// 预约人性别：0:男 1:女 2:未知
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guestSex { get; set; }

        /// <summary>
        /// 桌台预约的渠道或平台 1-门店 2-美团 3-饿了么 4-携程 5-yjb 6-网上立即预约 100-其他
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string advanceposplatform { get; set; }

        /// <summary>
        /// 预约操作员
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string usercode { get; set; }

        /// <summary>
        /// expiredtime and advancetime sit alongside advanceStarttime as text, and nothing in this
        /// type links them or checks their order.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string expiredtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string advancetime { get; set; }

        /// <summary>
        /// 是否单点单进行的预约 1 是
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string issmddadvance { get; set; }

        /// <summary>
        /// createTime and updateTime are camel case here, while most entities in this namespace use
        /// lowercase createtime, so the mapped column names differ between tables.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createTime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string updateTime { get; set; }
    }
}
