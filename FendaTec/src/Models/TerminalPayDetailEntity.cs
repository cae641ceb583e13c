using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// PC收银返回日志
    /// </summary>
    public class TerminalPayDetailEntity
    {

        /// <summary>
        /// 第三方订单号（必填：APP收银机主键）
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public string apiordercode { get; set; }
        /// <summary>
        /// 相关联的源单流水号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }
        /// <summary>
        /// 门店编号（必填）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// 门店内收银机唯一值（必填）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// 订单状态[0未支付|3支付中|8处理中|9已完成|10取消]
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string orderstatus { get; set; }
        /// <summary>
        /// 第三方支付平台交易编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tradeno { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string payamount { get; set; }
        /// <summary>
        /// 消费者姓名
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string consumername { get; set; }
        /// <summary>
        /// 消费者编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string consumerid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }

    }
}
