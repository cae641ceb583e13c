/*
 * SqlSugar entity holding one data-download setting per shop and register: a type code, a
 * comma-separated list of times, and creation and update times; the time list starts as an empty
 * string rather than null.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    public class DataDownloadConfig
    {
        /// <summary>
        /// The key is database-generated and, unlike the other columns, declared non-nullable.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true,IsNullable = false)] 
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
        /// 数据下载类型：1.实时2.下班时间 
        /// </summary> 
        [SugarColumn(IsNullable = true)] 
        public int datadownloadtype { get; set; }
        /// <summary> 
        /// 数据下载时间（多个用英文逗号分隔） 
        /// </summary> 
        [SugarColumn(IsNullable = true)] 
        public string datadownloadtime { get; set; } = "";
        [SugarColumn(IsNullable = true )] 
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)] 
        public DateTime updatetime { get; set; }
    }
}
