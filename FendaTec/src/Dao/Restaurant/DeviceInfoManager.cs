/*
 * Keeps device records per shop and branch, found by uniquecode or client IP. Most methods take
 * the scope from the logged-in user at call time, while the two-argument GetDataList receives it
 * explicitly and so needs no login. The parameterless list and the online count include only rows
 * whose source is "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models.Restaurant;

namespace FendaTec.Dao.Restaurant
{
    public class DeviceInfoManager : DbContext<DeviceInfoEntity>
    {
        public DeviceInfoManager()
        {
            if (!Db.DbMaintenance.IsAnyTable("DeviceInfoEntity", false))
            {
                Db.CodeFirst.InitTables<DeviceInfoEntity>();
            }
        }
        /// <summary>
        /// devicecode is matched against uniquecode; nothing is returned, so callers cannot tell
        /// whether a row was removed.
        /// </summary>
        public void DelDeviceInfo(string devicecode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<DeviceInfoEntity>().Where(t => t.shopcode == user.shopcode && t.branchcode == user.branchcode && t.uniquecode == devicecode).ExecuteCommand();
        }
        public List<DeviceInfoEntity> GetDataList()
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<DeviceInfoEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.source=="1").ToList();
        }

        /// <summary>
        /// Unlike the parameterless overload, no source filter applies, so every device of that
        /// shop and branch is returned.
        /// </summary>
        public List<DeviceInfoEntity> GetDataList(string shopcode,string branchcode)
        {
            return Db.Queryable<DeviceInfoEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode).ToList();
        }

        /// <summary>
        /// Counts rows with status "1", cashierrole "2" and source "1" in the database instead of
        /// loading them.
        /// </summary>
        public int GetOnlineSubDeviceCount()
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<DeviceInfoEntity>().Count(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.status == "1"&&it.cashierrole=="2"&&it.source=="1");
        }

        /// <summary>
        /// The result is null when no device in this shop and branch has that uniquecode.
        /// </summary>
        public DeviceInfoEntity GetDeviceInfoByDevicecode(string devicecode)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<DeviceInfoEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.uniquecode == devicecode).First();
        }

        public DeviceInfoEntity GetDeviceInfoByIp(string ip)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<DeviceInfoEntity>().Where(it => it.shopcode == user.shopcode && it.branchcode == user.branchcode && it.clientip == ip).First();
        }

        public int Add(DeviceInfoEntity entity)
        {
            return Db.Insertable<DeviceInfoEntity>(entity).ExecuteCommand();
        }

        public int Update(DeviceInfoEntity entity)
        {
            return Db.Updateable<DeviceInfoEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// Updates each listed entity by its primary key and returns the total affected rows.
        /// </summary>
        public int Update(List<DeviceInfoEntity> list)
        {
            return Db.Updateable<DeviceInfoEntity>(list).ExecuteCommand();
        }
    }
}
