using System;
using SqlSugar;

namespace FendaTec.Models.Order
{
    /// <summary>
    /// current is a plain int, so a new row starts at 0. Unset times read as DateTime.MinValue.
    /// </summary>
    public class TagnoCurrentEntity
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
        /// 当前
        /// </summary>
        public int current { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updatetime { get; set; }
    }
}
