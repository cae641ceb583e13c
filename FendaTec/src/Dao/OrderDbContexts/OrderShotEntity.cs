/*
 * Row model for an order snapshot string keyed by ticket, shop and branch, with an identity id,
 * creation and update times, and a status flag.
 */
using System;
using SqlSugar;

namespace FendaTec.Dao.OrderDbContexts
{
    public class OrderShotEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        public string ticketcode { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public string ordershot { get; set; }
        public DateTime createtime { get; set; }
        public DateTime updatetime { get; set; }
        public int status { get; set; }//0正常，1删除
    }
}
