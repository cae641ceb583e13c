/*
 * Marks a dining table as locked for ordering by one device, identified by tableno and deviceid
 * within a shop and branch, together with when the lock was created.
 */
using System;
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 点菜锁台表
    /// </summary>
    public class LockTableOrderEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string deviceid { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset lock time reads as DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
    }
}
