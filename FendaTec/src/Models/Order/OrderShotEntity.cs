using System;
using SqlSugar;

namespace FendaTec.Models.Order
{
    /// <summary>
    /// Like OrderChangeDutyEntity without ticketcode. Unset times are DateTime.MinValue and status
    /// starts at 0.
    /// </summary>
    public class OrderShotEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 网点编号
        /// </summary>
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public string branchcode { get; set; }

        /// <summary>
        /// 取单号/单号记录
        /// </summary>
        public string ordershot { get; set; }


        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updatetime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int status { get; set; }

    }
}
