/*
 * Keeps PackFeemanageEntity rows scoped to the shop and branch of the logged-in user. Save writes
 * a row, QueryPackFeemanage reads one, and DelAllPackFeemanage removes that scope.
 */
using Newtonsoft.Json;
using System.Linq;
using FendaTec.Models;
using FendaTec.Manager;
using FendaTec.Dao;

namespace FendaTec.Dao.DbManagers
{
    class PackFeemanageManager : DbContext<PackFeemanageEntity>
    {
        public PackFeemanageManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PackFeemanageEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PackFeemanageEntity>();
            }
        }

        public void Save(PackFeemanageEntity obj)
        {
            Db.Saveable(obj).ExecuteCommand();
        }

        public PackFeemanageEntity QueryPackFeemanage()
        {
            // LoginUserManager.Instance.UserEntity must be set before this call, since its
            // shopcode and branchcode form the filter.
            var user = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<PackFeemanageEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
            if (list != null)
            {
                // When several rows match, the first one returned is used. With no match, a new
                // empty entity is returned, so callers never get null.
                return list.FirstOrDefault() ?? new PackFeemanageEntity();
            }
            return new PackFeemanageEntity();
        }

        public void DelAllPackFeemanage()
        {
            var user = LoginUserManager.Instance.UserEntity;
            Db.Deleteable<PackFeemanageEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
