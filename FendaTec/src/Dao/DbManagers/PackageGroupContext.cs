/*
 * Saves and clears PackageGroupEntity rows for the logged-in user's shop. Both Save overloads copy
 * the user's shopcode into shopocode before Saveable inserts or updates by id. The delete methods
 * remove rows by shop, or by shop and branch.
 */
using System.Collections.Generic;
using FendaTec.Manager;

namespace FendaTec.Dao.DbManagers
{
    internal class PackageGroupContext :DbContext<PackageGroupEntity>
    {
        public PackageGroupContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PackageGroupEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<PackageGroupEntity>();
            }
        }

        public void Save(List<PackageGroupEntity> lst)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Only shopocode is stamped. branchcode must already be set by the caller for
            // DelAllPackageGroupByShopcodeAndBranchcode to find these rows.
            lst.ForEach(i => { i.shopocode = user.shopcode; });
            base.Db.Saveable<PackageGroupEntity>(lst).ExecuteCommand();
        }

        public void Save(PackageGroupEntity obj)
        {
            var user = LoginUserManager.Instance.UserEntity;
            obj.shopocode = user.shopcode;
            base.Db.Saveable<PackageGroupEntity>(obj).ExecuteCommand();
        }

        /// <summary>
        /// 删除当前门店和机构下的套餐信息
        /// </summary>
        public void DelAllPackageGroupByShopcodeAndBranchcode()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // The deleted row count is discarded.
            base.Db.Deleteable<PackageGroupEntity>().Where(i => i.shopocode == user.shopcode && i.branchcode==user.branchcode).ExecuteCommand();
        }

        /// <summary>
        /// 删除当前门店下的套餐信息
        /// </summary>
        public void DelAllPackageGroupByShopcode()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Removes the shop's rows across every branch.
            base.Db.Deleteable<PackageGroupEntity>().Where(i => i.shopocode == user.shopcode).ExecuteCommand();
        }
        
    }
}
