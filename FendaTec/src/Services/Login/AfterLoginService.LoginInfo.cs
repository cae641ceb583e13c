/*
 * Saves a successful login to the config cache. The login time goes under one key, and a JSON
 * record of shop code, account and remembered credentials goes under another.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using Newtonsoft.Json;


namespace FendaTec.Services.Login
{

    /// <summary>
    /// 登录成功后用记员的工作信息
    /// 登录成功之后调用
    /// </summary>
    public partial class AfterLoginService:ServiceSupplyLogic
    {
       
        /// <summary>
        /// 记录当前时间
        /// </summary>
        private void RecordLoginTime()
        {
            // Uses the local clock, 24-hour time to the second.
            configManager.SetDataToCache("USER_LOGIN_TIME", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }


        /// <summary>
        /// 保存用户的登陆信息到Cache
        /// </summary>
        /// <param name="data"></param>
        /// <param name="param"></param>
        private void saveLoginInfoToLocal(dynamic data, dynamic param)
        {
            var shopcode = data.basicmap.shopmap.shopcode.ToString();
            var account = data.basicmap.usermap.account.ToString();

            // The username and password are kept only when isRemember reads exactly "1"; any other
            // value, such as "true", stores empty strings.
            var username = param.isRemember.ToString() == "1" ? data.basicmap.usermap.username.ToString() : "";
            var pwd = param.isRemember.ToString() == "1" ? param.pwd.ToString() : "";

            // isRemember keeps its original type here, not the string used in the checks above.
            var loginUserInfo = new { shopcode = shopcode, account = account, username = username, pwd = pwd, isRemember = param.isRemember };

            string loginStr = JsonConvert.SerializeObject(loginUserInfo);

            configManager.SetDataToCache("USER_DATA", loginStr);
        }
    }    
}
