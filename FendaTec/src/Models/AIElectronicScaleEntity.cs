/*
 * Maps one SqlSugar table row: an auto-increment integer key, the skuuid string, and creation and
 * update times.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// Both timestamps are non-nullable DateTime properties even though their columns allow NULL,
    /// so a new instance holds DateTime.MinValue until they are set, and the database assigns id on
    /// insert.
    /// </summary>
    public class AIElectronicScaleEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// 商品SKUuid
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string skuuid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
