/*
 * Builds a user record and a shop configuration from a login response and the login request
 * parameters. It saves both through UserInfoService and caches only the user part under "login".
 * If a second-screen browser exists, it then pushes the user data and the request's userConfig to
 * that browser on a background task.
 */
using FendaTec.Actions;
using FendaTec.Models;
using FendaTec.Utils;
using CefSharp;
using Newtonsoft.Json;
using System;
using FendaTec.Core;

namespace FendaTec.Services.Login
{
    public partial class AfterLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// data is the login response and param the login request; the user record takes fields
        /// from both.
        /// </summary>
        private void saveBasicsDataToApp(dynamic data, dynamic param)
        {
            UserEntity tempData = new UserEntity
            {

                access_code = param.access_code,
                shopcode = data.basicmap.shopmap.shopcode,
                username = data.basicmap.usermap.username,
                account = data.basicmap.usermap.account,
                password = param.pwd,
                userid = data.basicmap.usermap.userid,

                branchcode = data.basicmap.branchmap.branchcode,
                branchname = data.basicmap.branchmap.branchname,
                servercode = param.servercode,

                account_id = param.account_id,
                shopname = data.basicmap.shopmap.shopname
            };
            // menulist starts empty, and the request time and registration channel are stored as
            // strings.
            ShopConfigEntity shopConfig = new ShopConfigEntity
            {
                menulist = "",
                servertime = data.basicmap.usermap.requesttime.ToString(),
                regchannel = data.basicmap.shopmap.basicmap.regchannel.ToString()
            };
           
            UserInfoService info = new UserInfoService();

            var dataSavetemp = new { user_info = tempData, config = shopConfig };
            info.SaveOrUpdateUserInfo(dataSavetemp);
            // The cache entry has no config, unlike the saved record.
            configManager.SetDataToCache("login", JsonConvert.SerializeObject(new { user_info = tempData }));
            // Runs on the thread pool, so the caller returns without waiting for script injection.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {

                    if (CefCoreServices.Engine.SecondScreenBrowser != null)
                    {
                        string loginJson = JsonConvert.SerializeObject(new { user_info = tempData });
                        // The JSON is serialized a second time so it arrives as a quoted
                        // JavaScript string literal; the callback receives text, not an object.
                        CefCoreServices.Engine.SecondScreenBrowser.ExecuteScriptAsync("getLoginDataCallBack(" + JsonConvert.SerializeObject(loginJson) + ")");
                        string userConfigJson = JsonConvert.SerializeObject(new { userConfig = param.userConfig });
                        CefCoreServices.Engine.SecondScreenBrowser.ExecuteScriptAsync("getuserConfigCallBack(" + JsonConvert.SerializeObject(userConfigJson) + ")");
                    }

                }
                catch (Exception err)
                {
                    // Script errors are only logged; the data saved above stays in place.
                    LogHelper.Error("SecondScreenAction err", err, "", false);
                }
            });
        }
    }
}
