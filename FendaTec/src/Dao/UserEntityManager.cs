/*
 * Finds operators by login credentials, reads the most recently saved operator, and saves or
 * updates operator rows. The newest-first lookups order by inserttime, which SaveOrUpdateUser
 * stamps on every save, so the operator saved last is the one they return.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao
{
    public class UserEntityManager : DbContext<UserEntity>
    {
        private UserEntity _UserEntity;

        public UserEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(UserEntity).Name, false))
            {
                Db.CodeFirst.InitTables<UserEntity>();
            }
        }

        public UserEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        /// <summary>
        /// 根据账号，密码获取操作员
        /// </summary>
        public List<UserEntity> GetUserEntities(LoginEntity loginEntity)
        {
            // The password must always match. With no account given, username and shop code
            // identify the operator; otherwise the account alone does. Every match is returned.
            return Db.Queryable<UserEntity>().Where(it => it.password == loginEntity.password)
                .WhereIF(String.IsNullOrEmpty(loginEntity.account),it => it.username == loginEntity.username&&it.shopcode == loginEntity.shopcode)
                .WhereIF(!String.IsNullOrEmpty(loginEntity.account), it => it.account == loginEntity.account).ToList();
        }

        /// <summary>
        /// 根据账号，密码，获取操作员。取最新插入的操作员，如果没有取到操作员，则返回null
        /// </summary>
        /// <param name="loginEntity"></param>
        /// <returns></returns>
        public UserEntity GetUserEntities_stable(LoginEntity loginEntity)
        {
            // The login fields are copied into locals so the query expressions below compare
            // against plain string values.
            string passwordstr = loginEntity.password;
            string username = loginEntity.username;
            string account = loginEntity.account;
            string shopcode = loginEntity.shopcode;
            // Matches the same way as GetUserEntities, but when several operators match, the one
            // with the latest inserttime wins.
            return Db.Queryable<UserEntity>()
                .Where(it => it.password == passwordstr)
            .WhereIF(String.IsNullOrEmpty(account), it => it.username == username && it.shopcode == shopcode)
            .WhereIF(!String.IsNullOrEmpty(account), it => it.account == account)
                .OrderBy(i => i.inserttime, OrderByType.Desc)//按照插入时间降序
                .First();
        }

        public UserEntity GetUserEntitiesInfo()
        {
            // No filter is applied: the last saved operator of any shop is returned.
            return Db.Queryable<UserEntity>()
                .OrderBy(i => i.inserttime, OrderByType.Desc)//按照插入时间降序
                .First();
        }

        /// <summary>
        /// 保存更新用户
        /// </summary>

        public int SaveOrUpdateUser(UserEntity e)
        {
            e.inserttime = DateTime.Now;
            return Db.Saveable(e).ExecuteCommand();
        }

        /// <summary>
        /// 更新用户列表
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public int UpdateUserList(List<UserEntity> e)
        {
            // Updates each listed row by primary key and returns the affected row count;
            // inserttime is kept as given, not restamped.
            return Db.Updateable(e).ExecuteCommand();
        }

        /// <summary>
        /// 查询用户列表
        /// </summary>
        /// <returns></returns>
        public List<UserEntity> GetUsers()
        {
            return Db.Queryable<UserEntity>().ToList();
        }



    }
}
