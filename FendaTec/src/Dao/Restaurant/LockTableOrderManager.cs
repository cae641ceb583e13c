/*
 * Records table locks, each tied to a table number and a device, and treats one as live for ten
 * minutes after its createtime. GetEntityData reads only live locks and DeleteExpireData purges
 * the rest at the same ten-minute cut, so at any moment a row is either live or expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class LockTableOrderManager : DbContext<LockTableOrderEntity>
    {
        public LockTableOrderManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("LockTableOrderEntity", false))
            {
                Db.CodeFirst.InitTables<LockTableOrderEntity>();
            }
        }

        /// <summary>
        /// A lock created at 12:00 is returned until just before 12:10 and not after; the result is
        /// null when tableno has no live lock.
        /// </summary>
        public LockTableOrderEntity GetEntityData(string tableno)
        {
            DateTime dt = DateTime.Now.AddMinutes(-10);
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<LockTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode&&it.tableno==tableno&&it.createtime>dt).First();
        }

        /// <summary>
        /// Returns every lock row of the shop and branch, including ones already past the
        /// ten-minute window.
        /// </summary>
        public object GetDataList()
        {
            int totalCount = 0;
            var user = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<LockTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode).ToList();
            return new { totalCount = totalCount, data = list };
        }

        public int Add(LockTableOrderEntity entity)
        {
            return Db.Insertable<LockTableOrderEntity>(entity).ExecuteCommand();
        }

        public int UpdateEntity(LockTableOrderEntity entity)
        {
            return Db.Updateable<LockTableOrderEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// A lock is removed only when both table and device match, so another device's lock on the
        /// same table stays.
        /// </summary>
        public int Delete(string tableno,string deviceid)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Deleteable<LockTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.tableno == tableno&&it.deviceid==deviceid).ExecuteCommand();
        }

        public int Delete(List<string> tablenoList, string deviceid)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Deleteable<LockTableOrderEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && tablenoList.Contains(it.tableno) && it.deviceid == deviceid).ExecuteCommand();
        }

        /// <summary>
        /// Not scoped by shop or branch, so expired locks of every shop are removed, including ones
        /// created exactly ten minutes ago.
        /// </summary>
        public int DeleteExpireData()
        {
            DateTime dt = DateTime.Now.AddMinutes(-10);
            return Db.Deleteable<LockTableOrderEntity>().Where(it => it.createtime <= dt).ExecuteCommand();
        }
    }
}
