/*
 * Defines one time-based charging rule for a shop and branch, identified by chargesCode. It sets
 * how long is free, the charge unit, the first and second rounds with their lengths and prices,
 * how partial units and part times are rounded, any cap on the total, and whether the charge takes
 * part in bill discounts. PosChargesSetRoundEntity holds rows with the same chargesCode column,
 * each with its own start, end, interval and amount. Every setting is a string, including minutes,
 * amounts and the choice codes, so pricing code has to parse each one and decide what an empty
 * value means.
 */
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 餐饮的收费设置表
    /// </summary>
    public class PosChargesSetEntity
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
        /// chargesCode is the value that other rows use to refer to this rule;
        /// PosChargesSetRoundEntity and OrderSkuEntity both carry a charges code column.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesCode { get; set; }

        /// <summary>
        /// The name is stored next to the code so that screens can show it without another lookup.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesName { get; set; }

        /// <summary>
        /// 启用状态：0-停用；1-启用
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string status { get; set; }

        /// <summary>
        /// 免费时限（单位：分钟）例如：120分钟（超过时限自动按超时收费方式计费）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string costCap { get; set; }

        /// <summary>
        /// 消费金额封顶（超过封顶金额部分不再计费）例如：20元（超过封顶金额部分不再计费）,  设置为>0的金额，设置为0表示不封顶
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string upLimitAmount { get; set; }

        /// <summary>
        /// 收费单位，1-按小时收费 2-按分钟收费 3-按秒收费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargeUnit { get; set; }


        /// <summary>
        /// 第一轮计时时长（自动开始服务时起计，从0点计算时间段），单位为分钟
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string fristRoundInterval { get; set; }

        /// <summary>
        /// 第一轮收费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string fristRoundCharge { get; set; }

        /// <summary>
        /// 第二轮计时时长，单位为分钟 整点开始计算扣费时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string secondRoundInterval { get; set; }

        /// <summary>
        /// 第二轮次收费
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string secondRoundCharge { get; set; }

        /// <summary>
        /// 包厢收费方式：1-设置时段费率按时间段 2-设置每时段固定价格
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string chargesType { get; set; }

        /// <summary>
        /// 不满一个计费单位的时长按：1-进1 2-舍去
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string remainChargeUnit { get; set; }

        /// <summary>
        /// 分段时间。按费率收费为每小时/单位收费，按照固定价收费为最低计费时间。单位为分钟
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string partTime { get; set; }

        /// <summary>
        /// 分段时间收费方式。1按分钟计算（不足一分钟按一分钟计算）2.不足20分钟收20分钟
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string partTimeChargeType { get; set; }

        /// <summary>
        /// 多少分钟后开始收费，分钟
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string partChargeTime { get; set; }

        /// <summary>
        /// 是否参与账单打折 1-参与 2-不参与
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string isdiscount { get; set; }

        /// <summary>
        /// createTime and updateTime are camel case here, so their mapped columns differ from the
        /// lowercase createtime used by most other tables.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createTime { get; set; }
        [SugarColumn(IsNullable = true)]
        public string updateTime { get; set; }

        /// <summary>
        /// 2次申请时间设置-开始时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string twoapplystarttime { get; set; }

        /// <summary>
        /// 2次申请时间设置-结束时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string twoapplyendtime { get; set; }
    }
}
