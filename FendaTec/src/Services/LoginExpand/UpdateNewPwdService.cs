/*
 * Handles a password change: it logs the request with its password fields masked, maps it onto an
 * UpdateNewPwdRequest, checks the login type and identifiers, then builds a LoginEntity holding
 * the old password and either the phone account or the username and shop code. Matching account
 * rows and user rows are fetched through their managers. For login types other than the two phone
 * types, finding neither means the old password was wrong. The request then goes to the login-free
 * manager, and each matched row gets the new password before the lists are saved back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    [ServiceMapper(Mapper = "updatenewpwd")]
    public class UpdateNewPwdService:ServiceSupplyLogic
    {

        LoginContext loginContext = new LoginContext();//db
        LoginFreeManager loginFreeManager = new LoginFreeManager();
        AccountManager accountManager = new AccountManager();
        UserEntityManager userEntityManager = new UserEntityManager();

        [ServiceMethodExecuter]
        [WatchNet]
        /// <summary>
        /// 修改密码接口
        /// </summary>
        public ServiceResult UpdateNewPwd(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                // The payload is serialized only for the log line; if HidePasswords cannot parse
                // it, an empty string is logged instead.
                loginContext.SaveLog("1", string.Format("请求参数:{0}", HidePasswords((string)JsonConvert.SerializeObject(dyc))), "UpdateNewPwd");
                // Round-trips the dynamic payload through JSON to get typed fields; holding it as
                // dynamic keeps member access below late-bound.
                dynamic reqobj = JsonConvert.DeserializeObject<UpdateNewPwdRequest>(JsonConvert.SerializeObject(dyc));

                if (string.IsNullOrEmpty(reqobj.logintype))
                {
                    serviceResult.ErrorMessge = "登录类型为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("登录类型为空", "UpdateNewPwd");
                    return serviceResult;
                }
                // Rejects only when both are empty, so either value passes even though each branch
                // below reads just one of them.
                if (string.IsNullOrEmpty(reqobj.account) && string.IsNullOrEmpty(reqobj.shopcode))
                {
                    serviceResult.ErrorMessge = "商户号或手机号为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("商户号或手机号为空", "UpdateNewPwd");
                    return serviceResult;
                }

                //修改白名单密码
                var ud = new LoginEntity();
                ud.password = reqobj.oldpassword;//密码
                var lt = reqobj.logintype;
                // Any type other than phoneLogin or yzmLogin, for example a username login, sets
                // accounttype "2" and matches on username plus shopcode; the two phone types set
                // "1" and match on account.
                if (!(lt == "phoneLogin" || lt == "yzmLogin"))//非手机登录或验证码登录
                {
                    ud.accounttype = "2";
                    ud.username = reqobj.username;//账户
                    ud.shopcode = reqobj.shopcode;//商户
                }
                else
                {
                    ud.accounttype = "1";
                    ud.account = reqobj.account;//手机号
                }


                List<AccountEntity> accountEntities = accountManager.GetUserEntitiesList(ud);//更新账户表
                var users = userEntityManager.GetUserEntities(ud);//更新UserEntity
                // Phone and verification-code logins skip this check, so with zero matches they
                // still reach the success result with only the login-free update applied.
                if (!(lt == "phoneLogin" || lt == "yzmLogin")
                    && (accountEntities == null || accountEntities.Count == 0) && (users == null || users.Count() == 0))
                {
                    serviceResult.ErrorMessge = "原密码错误";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("原密码错误", "UpdateNewPwd");
                    return serviceResult;
                }

                // Runs after the old-password check and before the account and user writes.
                loginFreeManager.UpdateLoginFreeList(reqobj);
                if (accountEntities != null && accountEntities.Count > 0)
                {
                    foreach (var accountEntity in accountEntities)
                    {
                        // Phone types store the new password in phonepwd; all other types
                        // overwrite password.
                        if (lt == "phoneLogin" || lt == "yzmLogin")//手机登录或验证码登录
                        {
                            accountEntity.phonepwd = reqobj.newpassword;//新密码
                        }
                        else
                        {
                            accountEntity.password = reqobj.newpassword;//新密码
                        }
                    }
                    accountManager.UpdateAccountEntityList(accountEntities);
                }

                if (users != null&&users.Count()>0)
                {
                    foreach (var user in users)
                    {
                        user.password = reqobj.newpassword;//新密码
                        // Every updated user also gets inserttime reset to the current local time.
                        user.inserttime = DateTime.Now;
                    }
                    userEntityManager.UpdateUserList(users);
                }




                serviceResult.IsSuccess = true;
                serviceResult.ErrorMessge = "密码更新成功";
                LogHelper.Info("密码更新成功", "UpdateNewPwd");
                return serviceResult;

            }
            catch (Exception ex)
            {
                // Data is filled only on this failure path.
                serviceResult.Data = new LoginFreeResponse();
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "密码更新异常";
                LogHelper.Error("密码更新异常", ex);
                return serviceResult;
            }
        }

        /// <summary>
        /// Masks only top-level properties whose names end in "password", ignoring case, such as
        /// oldpassword or newpassword, by setting them to "***". Nested objects are left as they
        /// are, and non-object JSON is returned re-serialized but unchanged. Output is compact, and
        /// unparsable input returns an empty string.
        /// </summary>
        private static string HidePasswords(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return json;
            }
            try
            {
                var token = JToken.Parse(json);
                var obj = token as JObject;
                if (obj != null)
                {
                    // Iterates over a snapshot of the properties while their values are replaced.
                    foreach (var property in obj.Properties().ToList())
                    {
                        if (property.Name.EndsWith("password", StringComparison.OrdinalIgnoreCase))
                        {
                            property.Value = "***";
                        }
                    }
                }
                return token.ToString(Formatting.None);
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }
    }
}
