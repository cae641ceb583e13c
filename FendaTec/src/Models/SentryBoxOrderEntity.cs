/*
 * SqlSugar entity for an order row keyed by a database-generated id: a ticket code, car, booth and
 * goods details as separate strings, market name and code, the cashier's telephone, and creation
 * and update times.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
    /// <summary>
    /// 订单详情
    /// </summary>
    public class SentryBoxOrderEntity
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsNullable = true)]
        public int id { get; set; }

        /// <summary>
        /// Unlike most sibling entities, no shop or register code is stored; ticketcode is the only
        /// order reference.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string carIdetails { get; set; }

        [SugarColumn(IsNullable = true)]
        public string boothdetails { get; set; }

        [SugarColumn(IsNullable = true)]
        public string goodsdetails { get; set; }

        [SugarColumn(IsNullable = true)]
        public string marketname { get; set; }

        [SugarColumn(IsNullable = true)]
        public string marketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }
        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string cashiertelephone { get; set; }
    }
}
