/*
 * Keeps the draft order for a table being ordered on a device. orderdata holds the draft content
 * as one string, devicecode and tableno place it, and ticketcode and joincode link it to a bill
 * and to a table merge.
 */
using System;
using SqlSugar;
using FendaTec.Models.Restaurant;

namespace FendaTec.Models.Restaurant
{
    /// <summary>
    /// 点菜的草稿表
    /// </summary>
    public class RestaurantShopCarEntity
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

        /// <summary>
        /// 终端号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string devicecode { get; set; }

        /// <summary>
        /// 桌台号
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string tableno { get; set; }

        /// <summary>
        /// The whole draft is kept in one text column, so its structure is defined only by the code
        /// that writes and reads it.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string orderdata { get; set; }

        /// <summary>
        /// 账单号。目前正常堂食点单的时候没有填写就是用buildcode确定账单对应关系。桌台并台的时候会分别填写
        /// 并台的时候还会和joincode进行配合
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        /// <summary>
        /// 并台码，用于确定点菜草稿和并台的关系。只有并台的时候才会填写
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string joincode { get; set; }

        /// <summary>
        /// Both times are non-nullable DateTime, so unset values read as DateTime.MinValue.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }
    }
}
