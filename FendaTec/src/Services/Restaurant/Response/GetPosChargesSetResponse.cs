using System.Collections.Generic;
using Newtonsoft.Json;
using SqlSugar;
using System.Security.Policy;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 获取计费规则结果集
    /// </summary>
    public class GetPosChargesSetResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string shopcode { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        public string branchcode { get; set; }
        /// <summary>
        /// 计费方案编码
        /// </summary>
        public string chargesCode { get; set; }
        /// <summary>
        /// 计费方案名称
        /// </summary>
        public string chargesName { get; set; }
        /// <summary>
        /// 计费规则状态 0正常  1屏蔽
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 费用封顶
        /// </summary>
        public string costCap { get; set; }
        /// <summary>
        /// 上限金额
        /// </summary>
        public string upLimitAmount { get; set; }
        /// <summary>
        /// 计费单位
        /// </summary>
        public string chargeUnit { get; set; }
        /// <summary>
        /// 计费第一回合间隔
        /// </summary>
        public string fristRoundInterval { get; set; }
        /// <summary>
        /// 计费第一回合金额
        /// </summary>
        public string fristRoundCharge { get; set; }
        /// <summary>
        /// 计费第二回合间隔
        /// </summary>
        public string secondRoundInterval { get; set; }
        /// <summary>
        /// 计费第二回合金额
        /// </summary>
        public string secondRoundCharge { get; set; }
        /// <summary>
        /// 计费类型 （0按时段设定规则，1按时间计费计算，（默认））
        /// </summary>
        public string chargesType { get; set; }
        /// <summary>
        /// 剩余计费单元
        /// </summary>
        public string remainChargeUnit { get; set; }
        /// <summary>
        /// 分段计费统计时长
        /// </summary>
        public string partTime { get; set; }
        /// <summary>
        /// 分段计费跨越时长 默认为-1 （例：当为30时，15分钟至45分钟都按200）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string partChargeTime { get; set; }
        /// <summary>
        /// 分段计费是否打折（0打折，1不打折）
        /// </summary>
        public string isdiscount { get; set; }
        /// <summary>
        /// 计费类型
        /// 0-计数方式，计算用时乘以第二回合单位(小于第一回合计算时间)
        /// 1-计费方式，按第一回合和第二回合单位计算
        /// </summary>
        public string partTimeChargeType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }
        /// <summary>
        /// 二回合生效开始时间
        /// </summary>
        public string twoapplystarttime { get; set; }
        /// <summary>
        /// 二回合生效结束时间
        /// </summary>
        public string twoapplyendtime { get; set; }

        /// <summary>
        /// This holds the round entries of the charge plan, apart from the flat first-round and
        /// second-round fields above. It has no initializer, so it stays null when the source JSON
        /// omits it.
        /// </summary>
        public List<PosChargesSetRoundEntity> chargeSetList { get; set; }

    }
}
