/*
 * Maps a SqlSugar row that stores a single value string for a shop, branch and user. The row is
 * keyed by a string id and has creation and update times. Its columns are the same as
 * OrderNumberRuleEntity's.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class GroupEntity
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
        /// 用户编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string userid { get; set; }

        /// <summary>
        /// value is free text with no allowed values defined here. createtime below lacks a
        /// SugarColumn attribute, so it takes the ORM defaults, and it is DateTime.MinValue until
        /// set.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string value { get; set; }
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
