/*
 * Reads and writes commission rows keyed by ticketcode. The parameterless constructor creates the
 * table if it is missing. One method filters by ticket, and the others save, insert or update
 * rows.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;
using SqlSugar;

namespace FendaTec.Dao.DbManagers
{
    public  class CommissionEntityManager : DbContext<CommissionEntity>
    {
        private CommissionEntity _CommissionEntity;

        public CommissionEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CommissionEntity).Name, false))
            {
                Db.CodeFirst.InitTables<CommissionEntity>();
            }
        }

        /// <summary>
        /// This overload only stores the entity in a field and skips the table check, so the table
        /// must already exist or be created through the other constructor.
        /// </summary>
        public CommissionEntityManager(CommissionEntity CommissionEntity)
        {
            _CommissionEntity = CommissionEntity;
        }

        /// <summary>
        ///查询提成表
        /// </summary>
        /// <returns></returns>
        public List<CommissionEntity> GetBillCommodityExpand(string ticketcode)
        {
            // Filters on exact ticketcode equality, so a ticket with no rows gives an empty list.
            return Db.Queryable<CommissionEntity>().Where(it => it.ticketcode == ticketcode)?.ToList() ??  new List<CommissionEntity>();
        }

        /// <summary>
        ///更新提成表
        /// </summary>
        /// <returns></returns>
        public int SaveBillCommodityExpand(CommissionEntity account)
        {
            // Saveable chooses insert or update by primary key. The list overload below only
            // inserts.
            return Db.Saveable(account).ExecuteCommand();
        }

        public int SaveBillCommodityExpand(List<CommissionEntity> account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int UpdateBillCommodityExpand(List<CommissionEntity> account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }
    }
}
