using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// 进程黑名单
    /// </summary>
    public class BlackListEntity
    {
        /// <summary>
        /// 门店编号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string shopCode { get; set; }
        /// <summary>
        /// 门店内收银机唯一值
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchCode { get; set; }
        /// <summary>
        /// 应用进程名（不带.exe）
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string appProcessName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createTime { get; set; }
    }
}
