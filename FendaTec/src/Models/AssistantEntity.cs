/*
 * SqlSugar entity keyed by a database-generated id, storing assistant data as a JSON string per
 * shop and register code, with creation and update times.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class AssistantEntity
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
        public string assistantjson { get; set; }
        /// <summary>
        /// DateTime is a non-nullable type, so an unset value is DateTime.MinValue rather than
        /// null.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
