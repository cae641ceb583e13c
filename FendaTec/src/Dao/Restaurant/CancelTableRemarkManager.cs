/*
 * Keeps a shared list of cancellation remark texts; unlike the other managers, none of its queries
 * filter by shop or branch.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class CancelTableRemarkManager : DbContext<CancelTableRemarkEntity>
    {
        /// <summary>
        /// The three default remarks are inserted only right after the table is created, so an
        /// existing table is never reseeded even if emptied; the inserts must follow InitTables
        /// because Add needs the table.
        /// </summary>
        public CancelTableRemarkManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("CancelTableRemarkEntity", false))
            {
                Db.CodeFirst.InitTables<CancelTableRemarkEntity>();
                Add(new CancelTableRemarkEntity() { remark = "店铺无法接待" });
                Add(new CancelTableRemarkEntity() { remark = "无适合桌台" });
                Add(new CancelTableRemarkEntity() { remark = "顾客要求" });
            }
        }

        public List<CancelTableRemarkEntity> GetDataList()
        {
            return Db.Queryable<CancelTableRemarkEntity>().ToList();
        }

        public int Add(CancelTableRemarkEntity entity)
        {
            return Db.Insertable<CancelTableRemarkEntity>(entity).ExecuteCommand();
        }

        public int UpdateEntity(CancelTableRemarkEntity entity)
        {
            return Db.Updateable<CancelTableRemarkEntity>(entity).ExecuteCommand();
        }

        public int SaveOrUpdate(CancelTableRemarkEntity entity)
        {
            return Db.Saveable<CancelTableRemarkEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Deletes by id alone; an id with no row returns 0.
        /// </summary>
        public int Delete(int id)
        {
            return Db.Deleteable<CancelTableRemarkEntity>().Where(i => i.id==id).ExecuteCommand();
        }
    }
}
