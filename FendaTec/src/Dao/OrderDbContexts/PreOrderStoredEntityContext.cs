/*
 * Reads stored pre-orders from the main database (Db, not OrderDb) for the logged-in user's shop
 * and branch, and creates the table on first use. QueryUserTags returns that shop and branch's
 * rows at orderstatus "0" that carry an orderbrand.
 */
using log4net;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using FendaTec.Manager;
using FendaTec.Models;
using System.Data.SQLite;
using System.Linq.Expressions;
using FendaTec.Utils;

namespace FendaTec.Dao.OrderDbContexts
{
    public class PreOrderStoredEntityContext : DbContext<PreOrderStoredEntity>
    {
        public PreOrderStoredEntityContext()
        {
            if (!this.Db.DbMaintenance.IsAnyTable(typeof(PreOrderStoredEntity).Name))
            {
                this.Db.CodeFirst.InitTables<PreOrderStoredEntity>();
            }
        }

        public List<PreOrderStoredEntity> QueryUserTags()
        {
            List<PreOrderStoredEntity> dd = new List<PreOrderStoredEntity>();

            UserEntity user = LoginUserManager.Instance.UserEntity;
            var ds = Db.Queryable<PreOrderStoredEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).Where(i => i.orderstatus == "0").ToList();
            if (user != null)
            {
                // Null and empty orderbrand values are dropped here in memory after the query, so
                // the SQL still loads every status-0 row.
                dd = ds.Where(i => !string.IsNullOrEmpty(i.orderbrand)).ToList();
            }
            return dd;
        }
    }
}
