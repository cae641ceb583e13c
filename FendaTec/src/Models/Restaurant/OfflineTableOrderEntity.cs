/*
 * Tracks bills taken while offline. Each row holds one ticketcode and its table, with issync
 * recording whether the bill has been synchronised, plus creation and update times.
 */
using System;
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 离线账单表
    /// </summary>
    public class OfflineTableOrderEntity
    {
        /// <summary>
        /// The database generates this identity key on insert.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }

        /// <summary>
        /// 是否同步
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string issync { get; set; }

        /// <summary>
        /// Both times are non-nullable DateTime, so unset values read as DateTime.MinValue despite
        /// the nullable columns.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
