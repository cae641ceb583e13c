/*
 * Keeps a single-row context record: it reads the first row, saves edits and sets its shopcode,
 * creating the row when the table is empty. The parameterless constructor creates the table if
 * needed.
 */
using SqlSugar;
using FendaTec.Models;
using System.Linq;

namespace FendaTec.Dao
{
    public class ContextEntityManager : DbContext<ContextEntity>
    {
        private UserEntity _UserEntity = null;

        public ContextEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name, false))
                Db.CodeFirst.InitTables<ContextEntity>();
        }

        public ContextEntityManager(UserEntity userEntity)
        {
            this._UserEntity = userEntity;
        }

        public ContextEntity GetContextEntity()
        {
            // First returns null when no row exists, so callers must handle an empty table.
            return Db.Queryable<ContextEntity>().First();
        }

        public int EditContextEntity(ContextEntity c)
        {
            return Db.Saveable(c).ExecuteCommand();
        }

        /// <summary>
        /// Reuses the first row so that repeated calls update one record; on an empty table a new
        /// entity is saved instead.
        /// </summary>
        public int SetShopcode(string v)
        {
            var ct = Db.Queryable<ContextEntity>().First();
            if (ct == null) ct = new ContextEntity();
            ct.shopcode = v;
            return Db.Saveable(ct).ExecuteCommand();
        }
    }
}
