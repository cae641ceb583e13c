/*
 * Handles requests mapped as "HandToken": it converts the dynamic request into a UserModel,
 * requires a non-empty access_code, and then overwrites access_code and account_id on the
 * UserEntity of the shared LoginUserManager instance. Outcomes come back through ServiceResult
 * messages.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Login;
using FendaTec.Utils;

namespace FendaTec.Services.Login
{
    /// <summary>
    /// 强制设置token
    /// </summary>
    [ServiceMapper(Mapper = "HandToken")]
    public class UserHandToKenService
    {
        [ServiceMethodExecuter]
        public ServiceResult HandToken(dynamic req)
        {
            var param =
                req.ToObject<UserModel>();
            ServiceResult result = new ServiceResult();
            if (param == null)
            {
                result.ErrorMessge = "参数格式错误";
                result.IsSuccess = false;
                return result;
            }

            // Only account_id goes into the log, so the access code is never written there.
            LogHelper.Info(string.Format("HandToken请求参数：{0}", Newtonsoft.Json.JsonConvert.SerializeObject(new { account_id = (string)param.account_id })));

            try
            {
                // Only access_code is checked, so an empty account_id is still stored.
                if (string.IsNullOrEmpty(param.access_code))
                {
                    result.ErrorMessge = "访问代码为空";
                    result.IsSuccess = false;
                    return result;
                }
                // These writes replace the process-wide login state, so every later reader of
                // UserEntity sees the new values.
                LoginUserManager.Instance.UserEntity.access_code = (string)param.access_code;
                LoginUserManager.Instance.UserEntity.account_id = (string)param.account_id;
                result.ErrorMessge = "操作成功";
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception while assigning is reported with the same message as a null
                // parameter.
                result.ErrorMessge = "参数格式错误";
                LogHelper.Error("[zd]强制设置token：保存数据库操作异常: " + ex.Message + ex.StackTrace, ex);
            }
            return result;
        }

        public class UserModel
        {
            public string access_code { get; set; } = "";
            public string account_id { get; set; } = "";
        }
    }
}
