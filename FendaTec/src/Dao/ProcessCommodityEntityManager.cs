/*
 * Reads and saves ProcessCommodityEntity rows and can drop a table by name. The parameterless
 * constructor creates the table when it is absent; the UserEntity constructor does not.
 */
using FendaTec.Models;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Dao
{
    public class ProcessCommodityEntityManager : DbContext<ProcessCommodityEntity>
    {
        private UserEntity _UserEntity;

        public ProcessCommodityEntityManager()
        {
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(ProcessCommodityEntity).Name))
            {
                base.Db.CodeFirst.InitTables<ProcessCommodityEntity>();
            }
        }
        public ProcessCommodityEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        public List<ProcessCommodityEntity> GetProcessCommodity() 
        {
            // Returns every row, with no filter.
            return Db.Queryable<ProcessCommodityEntity>().ToList();
        }

        public int SaveOrUpdateProcessCommodity(ProcessCommodityEntity e)
        {
            // Inserts the entity, or updates the row with the same primary key.
            return Db.Saveable<ProcessCommodityEntity>(e).ExecuteCommand();
        }

        public bool DropTable(string tablename)
        {
            // Drops whatever table is named, not only this entity's table.
            return Db.DbMaintenance.DropTable(tablename);
        }
    }
}
