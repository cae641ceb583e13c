/*
 * Saves and clears PackageGroupDetailEntity rows, the items within package groups. Unlike
 * PackageGroupContext, Save stamps nothing. Callers must set shopcode and branchcode, or the clear
 * methods, which filter on the logged-in user's codes, will not reach those rows.
 */
using System.Collections.Generic;
using FendaTec.Manager;

namespace FendaTec.Dao.DbManagers
{
    public class PackageGroupDetailContext:DbContext<PackageGroupDetailEntity>
    {
        public PackageGroupDetailContext()
        {
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(PackageGroupDetailEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<PackageGroupDetailEntity>();
            }
        }

        public void Save(List<PackageGroupDetailEntity> lst)
        {
            // Saveable inserts or updates each row by its string id.
            base.Db.Saveable<PackageGroupDetailEntity>(lst).ExecuteCommand();
        }

        public void Save(PackageGroupDetailEntity obj)
        {
            base.Db.Saveable<PackageGroupDetailEntity>(obj).ExecuteCommand();
        }

        /// <summary>
        /// 清理当前门店及机构下信息
        /// </summary>
        public void ClearAllInCurrentShopcodeAndBranchcode()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Requires a logged-in user, and clears only rows matching both codes.
            base.Db.Deleteable<PackageGroupDetailEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        /// <summary>
        /// 清理当前门店信息
        /// </summary>
        public void ClearAllInCurrentShopcode()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Clears the shop's rows across all of its branches.
            base.Db.Deleteable<PackageGroupDetailEntity>().Where(i => i.shopcode == user.shopcode).ExecuteCommand();
        }

    }
}
