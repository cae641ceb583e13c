/*
 * Holds one time band of a charging rule. It is linked to its PosChargesSetEntity by chargesCode
 * and carries a start and end time, an interval length, the amount for that interval, and its own
 * discount flag.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 餐饮计费轮次表
    /// </summary>
    public class PosChargesSetRoundEntity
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

        [SugarColumn(IsNullable = true)]
        public string chargesCode { get; set; }

        /// <summary>
        /// The band's start and end are text, and this type does not check that the start comes
        /// before the end or that bands of one rule do not overlap.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string startTime { get; set; }


        [SugarColumn(IsNullable = true)]
        public string endTime { get; set; }

      

        /// <summary>
        /// The interval length and its amount are both text, so computing a price from them
        /// requires parsing each one.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string intervalTime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string intervalAmount { get; set; }

        /// <summary>
        /// 是否参与账单打折 1-参与 2-不参与
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isdiscount { get; set; }

        [SugarColumn(IsNullable = true)]
        public string createTime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string updateTime { get; set; }
    }
}
