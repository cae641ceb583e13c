/*
 * Reads and saves group records for the logged-in shop, branch and user. The parameterless
 * constructor creates the table on first use, reads return only the newest row by createtime, and
 * saves insert or update by primary key.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class GroupManager : DbContext<GroupEntity>
    {
        private GroupEntity _GroupEntity;

        public GroupManager()
        {
            // Checks for a table named after the class without using cached metadata, and builds
            // it from the entity mapping only when it is missing.
            if (!Db.DbMaintenance.IsAnyTable(typeof(GroupEntity).Name, false))
            {
                Db.CodeFirst.InitTables<GroupEntity>();
            }
        }

        public GroupManager(GroupEntity GroupEntity)
        {
            this._GroupEntity = GroupEntity;
        }

        /// <summary>
        /// 查询团购信息
        /// </summary>
        /// <returns></returns>
        public GroupEntity GetGroupEntity()
        {
            List<GroupEntity> lsoStatus = Db.Queryable<GroupEntity>().Where(it => it.shopcode == Manager.LoginUserManager.Instance.UserEntity.shopcode).Where(it => it.branchcode == Manager.LoginUserManager.Instance.UserEntity.branchcode).Where(it => it.userid == Manager.LoginUserManager.Instance.UserEntity.userid).OrderBy(p => p.createtime, OrderByType.Desc)
            .ToList();
            // Rows come back newest first, so the first one is the latest record; when nothing
            // matches, the caller gets null rather than an empty entity.
            if (lsoStatus != null && lsoStatus.Count > 0)
            {
                var info = lsoStatus?.FirstOrDefault() ?? new GroupEntity();

                return info;
            }
            return null;
        }

        /// <summary>
        /// 添加抖音团购
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public int InsertGroupEntity(GroupEntity account)
        {
            return Db.Saveable(account).ExecuteCommand();
        }
    }
}
