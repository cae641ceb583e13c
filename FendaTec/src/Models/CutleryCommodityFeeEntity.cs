/*
 * SqlSugar entity keyed by a database-generated id that stores cutlery commodity fee data as a
 * JSON string per shop and register code, with creation and update times.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class CutleryCommodityFeeEntity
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
        [SugarColumn(IsNullable = true)]
        public string cutlerycommodityfeejson { get; set; }
        /// <summary>
        /// Both timestamps are non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
