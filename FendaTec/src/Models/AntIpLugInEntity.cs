/*
 * Maps one SqlSugar row that stores the antipluginswitch string for a shop and branch. The row is
 * keyed by a string id and has creation and update times.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The string key has no identity flag, so whoever creates the row must supply id. createtime
    /// alone lacks a SugarColumn attribute, so it takes the ORM's default column settings instead
    /// of the explicit nullable flag the other columns carry.
    /// </summary>
    public class AntIpLugInEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public string id { get; set; }
        
        /// <summary>
        /// 门店编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }
        
        /// <summary>
        /// 分店编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
        
        /// <summary>
        /// 防盗插件开关
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string antipluginswitch { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
