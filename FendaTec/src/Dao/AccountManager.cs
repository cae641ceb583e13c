/*
 * Reads and writes account rows through the inherited SqlSugar client Db. The default constructor
 * creates the AccountEntity table if it is absent, while the one-argument constructor skips that
 * check. Both lookups share one filter built from a dynamic login object, and return either the
 * newest match or all matches.
 */
using FendaTec.Bizlogic;
using FendaTec.Models;

namespace FendaTec.Dao
{
    using System.Collections.Generic;
    using System.Data;
    using SqlSugar;

    public class AccountManager : DbContext<AccountEntity>
    {
        #region
        /// <summary>
        /// Set only by the one-argument constructor; the default constructor leaves it null.
        /// </summary>
        private AccountEntity _AccountEntity = null;
        #endregion

        /// <summary>
        /// 实现默认的构造函数
        ///      实现该对象实现创建即创建表结构
        /// </summary>
        public AccountManager()
        {
            // 判断这个用户登录类是否存在数据表，若不存在则创建
            if (!this.Db.DbMaintenance.IsAnyTable(typeof(AccountEntity).Name, false))
                this.Db.CodeFirst.InitTables<AccountEntity>();
        }

        /// <summary>
        /// 实现可参数构造函数
        /// </summary>
        /// <param name="accountEntity"></param>
        public AccountManager(AccountEntity accountEntity)
        {
            // 初始化参数
            this._AccountEntity = accountEntity;
        }
        #region 扩展函数
        /// <summary>
        /// 健壮的获取操作员 用户信息:可能存在用户名重复的情况(由用户名可能区分大小写或者登录的用户是管理员账户和操作员账户—且是同一管理员）
        /// </summary>
        /// <param name="loginEntity">登录对象</param>
        /// <returns>账户对象</returns>
        public AccountEntity GetUserEntities(dynamic loginEntity)
        {
            // These five members must exist on loginEntity as strings or null, or the dynamic
            // binding throws at run time.
            string username = loginEntity.username;
            string shopcode = loginEntity.shopcode;
            string password = loginEntity.password;
            string account = loginEntity.account;
            string accounttype = loginEntity.accounttype;

            // 获取用户信息
            var oprEmp = this.Db.Queryable<AccountEntity>().Where(it => it.accounttype == accounttype)
                .WhereIF(!string.IsNullOrEmpty(account), it => it.phone == account && it.phonepwd == password)
                .WhereIF(!string.IsNullOrEmpty(shopcode), it => it.shopcode == shopcode && it.password == password && it.username == username)
                .OrderBy(p => p.createtime, OrderByType.Desc).First();
            // The account type always filters. A non-empty account adds a phone and phonepwd
            // match, a non-empty shopcode adds shopcode, password and username matches, and both
            // apply when both are given. With shopcode S01 and account empty, only rows of that
            // type for S01 with matching password and username remain, newest createtime first.
            return oprEmp;
        }

        /// <summary>
        /// Uses the same filter and createtime-descending order as GetUserEntities, but returns
        /// every matching row instead of only the first.
        /// </summary>
        public List<AccountEntity> GetUserEntitiesList(dynamic loginEntity)
        {
            string username = loginEntity.username;
            string shopcode = loginEntity.shopcode;
            string password = loginEntity.password;
            string account = loginEntity.account;
            string accounttype = loginEntity.accounttype;

            // 获取用户信息
            var oprEmp = this.Db.Queryable<AccountEntity>().Where(it => it.accounttype == accounttype)
                .WhereIF(!string.IsNullOrEmpty(account), it => it.phone == account && it.phonepwd == password)
                .WhereIF(!string.IsNullOrEmpty(shopcode), it => it.shopcode == shopcode && it.password == password && it.username == username)
                .OrderBy(p => p.createtime, OrderByType.Desc).ToList();
            return oprEmp;
        }

        public int InsertAccountEntity(AccountEntity account)
        {
            // Returns the affected-row count from ExecuteCommand.
            return this.Db.Saveable<AccountEntity>(account).ExecuteCommand();
        }

        public int UpdateAccountEntityList(List<AccountEntity> account)
        {
            return this.Db.Updateable<AccountEntity>(account).ExecuteCommand();
        }
        #endregion
    }
}
