/*
 * SqlSugar table row that records a duty-handover time and a state flag per shop and branch; the
 * database assigns id on insert.
 */
using System;
using SqlSugar;

namespace FendaTec.Models.ChangeDuty
{
    /// <summary>
    /// createtime is a non-nullable DateTime, so an unset value is DateTime.MinValue, not null,
    /// while state starts as "0".
    /// </summary>
    public class OrderFirstChangeDutyEntity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary> 
        /// 网点编号 
        /// </summary> 
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

  
        /// <summary>
        /// 交接班时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }

        /// <summary>
        /// 0交接班过1没有
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string state { get; set; } = "0";
           
    }
}
