/*
 * Stores locally kept table orders by ticketcode for the logged-in shop and branch, with issync
 * marking whether each has been synced. GetUnsyncOfflineTableOrderList returns rows whose issync
 * is "0"; no method here sets issync, so changing it goes through UpdateEntity or
 * SaveOrUpdateEntity.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class OfflineTableOrderManager : DbContext<OfflineTableOrderEntity>
    {
        public OfflineTableOrderManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("OfflineTableOrderEntity", false))
            {
                Db.CodeFirst.InitTables<OfflineTableOrderEntity>();
            }
        }

        /// <summary>
        /// If several rows share a ticketcode, only the first is returned; with none, the result is
        /// null.
        /// </summary>
        public OfflineTableOrderEntity GetOfflineTableOrderInfo(string ticketcode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<OfflineTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.ticketcode == ticketcode).First();
        }

        public List<OfflineTableOrderEntity> GetUnsyncOfflineTableOrderList()
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<OfflineTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.issync=="0").ToList();
        }

        public int Add(OfflineTableOrderEntity entity)
        {
            return Db.Insertable<OfflineTableOrderEntity>(entity).ExecuteCommand();
        }

        public int UpdateEntity(OfflineTableOrderEntity entity)
        {
            return Db.Updateable<OfflineTableOrderEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Updates each listed order by its primary key and returns the total affected rows.
        /// </summary>
        public int UpdateEntity(List<OfflineTableOrderEntity> list)
        {
            return Db.Updateable<OfflineTableOrderEntity>(list).ExecuteCommand();
        }

        /// <summary>
        /// Inserts when the primary key is new and updates otherwise, so it fits an order that may
        /// or may not be stored yet.
        /// </summary>
        public int SaveOrUpdateEntity(OfflineTableOrderEntity entity)
        {
            return Db.Saveable<OfflineTableOrderEntity>(entity).ExecuteCommand();
        }
    }
}
