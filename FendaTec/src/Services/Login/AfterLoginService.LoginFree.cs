/*
 * Builds a login-free record from the shop data returned after login and the caller's login
 * parameters, then hands it to _LoginFreeManager for insertion; the login type decides which user
 * fields are copied.
 */
using System;
using Newtonsoft.Json;
namespace FendaTec.Services.Login
{
    using FendaTec.Dao;
    using FendaTec.Actions;
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// 保存信息
        /// </summary>
        /// <param name="data">店铺信息</param>
        /// <param name="param">个人信息</param>
        private void saveLoginFree(dynamic data, dynamic param)
        {
            // Shop and branch codes are copied for every login type.
            var loginfree = new Models.LoginFreeEntity()
            {
                logintype =param.userLoginType,
                shopcode = data.basicmap.shopmap.shopcode,
                branchcode = data.basicmap.branchmap.branchcode

            };

            // Phone and verification-code logins store the account as phone; merchant and scan
            // logins also store the user name; other types leave both unset.
            if (loginfree.logintype == "phoneLogin" || loginfree.logintype == "yzmLogin")
            {
                loginfree.phone = data.basicmap.usermap.account;
            }
            else if ((loginfree.logintype == "merchant") || loginfree.logintype == "scanLogin")
            {
                loginfree.username = data.basicmap.usermap.username;
                loginfree.phone = data.basicmap.usermap.account;
            }
            loginfree.password = param.pwd;
            // Uses local time, not UTC.
            loginfree.createtime = System.DateTime.Now;
            //保存用户密码
            _LoginFreeManager.InsertLoginFree(loginfree);



        }



    }
}
