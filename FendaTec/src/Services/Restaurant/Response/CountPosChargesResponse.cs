using System.Collections.Generic;
using FendaTec.Models;
using FendaTec.Models.Restaurant;

namespace FendaTec.Services.Restaurant.Response
{
    /// <summary>
    /// 计算规则结果
    /// </summary>
    public class CountPosChargesResponse
    {
        /// <summary>
        /// 开台时间
        /// </summary>
        public string orderStartTime { get; set; }
        /// <summary>
        /// 当前时间
        /// </summary>
        public string orderEndTime { get; set; }
        /// <summary>
        /// 计费规则名称
        /// </summary>
        public string chargesName { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string ordertimestr { get; set; }
        /// <summary>
        /// 叠加台时
        /// </summary>
        public string pausetime { get; set; }
        /// <summary>
        /// 计费总金额
        /// </summary>
        public string bjftotal { get; set; } = "0";
        /// <summary>
        /// 折扣金额
        /// </summary>
        public string discounttotal { get; set; } = "0";
        /// <summary>
        /// 可折扣金额
        /// </summary>
        public string bjfsubtotal { get; set; } = "0";
        /// <summary>
        /// 时间秒
        /// </summary>
        public string ordertimesecond { get; set; } = "0";
        /// <summary>
        /// 上限金额
        /// </summary>
        public string upLimitAmount { get; set; } = "0";
        /// <summary>
        /// 计费单号
        /// </summary>
        public string detailcode { get; set; }
        /// <summary>
        /// 计费详细
        /// </summary>
        public BjfdetailModel bjfdetail { get; set; }
    }
    /// <summary>
    /// 计费集合
    /// </summary>
    public class BjfdetailModel
    {
        /// <summary>
        /// 计费规则信息
        /// </summary>
        public Models.Restaurant.PosChargesSetEntity posCharges { get; set; }
        /// <summary>
        /// 计费实体集合
        /// </summary>
        public List<Models.Restaurant.PosChargesSetRoundEntity> posChargesList { get; set; }
        /// <summary>
        /// 计费回合集合
        /// </summary>
        public List<BjfModel> bjfList { get; set; }
    }
    /// <summary>
    /// 计费计算集合
    /// </summary>
    public class BjfModel
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string starttime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endtime { get; set; }
        /// <summary>
        /// 计费时长
        /// </summary>
        public string timestr { get; set; }
        /// <summary>
        /// 台费金额
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 计费周期
        /// </summary>
        public string twousetime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
    }
}
