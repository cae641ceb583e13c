using System;
using SqlSugar;

namespace FendaTec.Models.Order
{
    /// <summary>
    /// Both times are non-nullable DateTime, so an unset value is DateTime.MinValue. status is a
    /// plain int starting at 0.
    /// </summary>
    public class UpgradeEntity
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
        /// 创建时间/数据的时间
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// 更新时间/同步的时间
        /// </summary>
        public DateTime updatetime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int status { get; set; }

    }
}
