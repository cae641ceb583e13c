/*
 * SqlSugar entity keyed by a database-generated id, linking a table number and name, within a shop
 * and register, to its required-menu list stored as JSON text.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class TableRequiredMenuEntity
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
        public string tableno { get; set; }
        [SugarColumn(IsNullable = true)]
        public string tablename { get; set; }
        [SugarColumn(IsNullable = true)]
        public string requiredmenulistjson { get; set; }
        /// <summary>
        /// Only a creation time is kept; this entity has no updatetime column.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
