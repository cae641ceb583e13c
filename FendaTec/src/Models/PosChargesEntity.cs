/*
 * SqlSugar entity keyed by a database-generated id that stores miscellaneous charge data as a JSON
 * string in poschargesjson per shop and register code.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// 杂项
    /// </summary>
    public class PosChargesEntity
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        /// <summary>
        /// 门店内收银机唯一值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        /// <summary>
        /// The column holds serialised JSON; this type does not parse it.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string poschargesjson { get; set; }
        /// <summary>
        /// Unset timestamps are DateTime.MinValue, since DateTime cannot hold null.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

    }
}
