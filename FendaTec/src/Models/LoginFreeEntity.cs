/*
 * Maps a SqlSugar row keyed by a string id. The row records a logintype with shop and branch
 * codes, a username, password and phone, and a creation time.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// The class has no updatetime column, and its string key has no identity flag, so id must be
    /// set before insert.
    /// </summary>
    public class LoginFreeEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true)]
        public string id { get; set; }

        /// <summary>
        /// logintype is a string with no values defined in this class.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string logintype { get; set; }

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
        [SugarColumn(IsNullable = true)]
        public string username { get; set; }
        [SugarColumn(IsNullable = true)]
        public string password { get; set; }
        [SugarColumn(IsNullable = true)]
        public string phone { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
