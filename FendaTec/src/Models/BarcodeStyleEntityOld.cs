using SqlSugar;
using System;

namespace FendaTec.Models
{
    /// <summary>
    /// 条码格式实体
    /// </summary>
    [SugarTable("barcode_style")]
    public class BarcodeStyleEntity
    {
        /// <summary>
        /// 标识
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        /// <summary>
        /// GUID
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string guid { get; set; }

        /// <summary>
        /// 格式
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string style { get; set; }

        /// <summary>
        /// 独立配置（非独立配置：本店，独立配置：指定门店号）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public String rangecode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime updatetime { get; set; }

        /// <summary>
        /// 门店号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        /// <summary>
        /// 区域号（暂存，目前数据存储到门店号中）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
    }
}
