/*
 * Keeps saved login accounts in LoginFreeEntity rows for sign-in without re-entering credentials.
 * For the phoneLogin and yzmLogin types, lookups match on phone. For merchant and scanLogin,
 * lookups and password updates match on shopcode plus username. GetIsLoginFirst counts the rows
 * for a shop, branch and phone.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using FendaTec.Services.LoginExpand;

namespace FendaTec.Dao.DbManagers
{
    public class LoginFreeManager : DbContext<LoginFreeEntity>
    {
        LoginFreeEntity _LoginFreeEntity;

        public LoginFreeManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(LoginFreeEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<LoginFreeEntity>();
            }
        }

        public LoginFreeManager(LoginFreeEntity LoginFreeEntity)
        {
            _LoginFreeEntity = LoginFreeEntity;
        }

        /// <summary>
        /// 免登录用户列表
        /// </summary>
        /// <returns></returns>
        public LoginFreeEntity GetLoginFreee(LoginFreeModel model)
        {
            // Each WhereIF applies only to its own login types. Any other logintype adds no
            // filter, so the newest row of the whole table by createtime is returned.
            List<LoginFreeEntity> loginFreeEntities = Db.Queryable<LoginFreeEntity>()
                .WhereIF(model.logintype == "phoneLogin" || model.logintype == "yzmLogin", it => it.logintype == model.logintype && it.phone == model.account)
                .WhereIF(model.logintype == "merchant" || model.logintype == "scanLogin", it => it.logintype == model.logintype && it.shopcode == model.shopcode && it.username == model.username)
                .OrderBy(p => p.createtime, OrderByType.Desc).ToList();
            // No match returns null. Otherwise the newest matching row is returned.
            if (loginFreeEntities != null && loginFreeEntities.Count > 0)
            {
                LoginFreeEntity account = loginFreeEntities?.FirstOrDefault();
                if (account == null) account = new LoginFreeEntity();
                return account;
            }
            else
            {
                return null;
            }
        }

        public int GetIsLoginFirst(FirstLogin model)
        {
            // Returns how many rows match. 0 means the phone has no saved row for that shop and
            // branch.
            var _tabs = Db.Queryable<LoginFreeEntity>().Where(it =>
             it.shopcode == model.shopcode && it.branchcode == model.branchcode && it.phone == model.phone
             )?.Count() ?? 0;
            return _tabs;
        }

        /// <summary>
        /// 新增帐户
        /// </summary>
        /// <returns></returns>
        public int InsertLoginFree(LoginFreeEntity account)
        {
            int k = Db.Insertable<LoginFreeEntity>(account).ExecuteCommand();
            return k;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int UpdateLoginFreeList(UpdateNewPwdRequest model)
        {
            // Phone-based types report 1 without touching the database, and their rows are left
            // unchanged.
            if (model.logintype == "phoneLogin" || model.logintype == "yzmLogin")
            {
                return 1;
            }
            // Updates only the password column of rows matching logintype, shopcode and username.
            // Returns the number of rows changed, or 0 when none match.
            return Db.Updateable<LoginFreeEntity>().SetColumns(b => new LoginFreeEntity() { password = model.newpassword }).Where(it => it.logintype == model.logintype && it.shopcode == model.shopcode && it.username == model.username).ExecuteCommand();
        }
    }
}
