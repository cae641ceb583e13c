/*
 * SqlSugar entity keyed by a database-generated id that stores private room data as a JSON string
 * in privateroomjson for a shop and register code.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// 包厢
    /// </summary>
    public class PrivateRoomEntity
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
        /// Only the serialised text is stored; nothing in this type reads or validates it.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string privateroomjson { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
