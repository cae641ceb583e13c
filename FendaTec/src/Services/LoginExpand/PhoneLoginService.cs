/*
 * Handles a phone login request. It logs the request with any certificate value masked, reads the
 * payload into a login model and rejects it if any of five required fields is empty. It then
 * records the cashier role on the shared runtime context and checks that the install package is
 * authorized. Only after that does it forward the model to the login manager, copying the
 * manager's JSON reply into the service result.
 */
using System;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 手机登录
    /// </summary>
    [Actions.ServiceMapper(Mapper = "phonelogin")]
    public class PhoneLoginService : Actions.ServiceSupplyLogic
    {

        /// <summary>
        /// 登入检测服务
        /// </summary>
        Manager.EvderiaManager evderiaManager = new Manager.EvderiaManager();

        /// <summary>
        /// 收银员登录记录上下文
        /// </summary>
        private Dao.LogDbContexts.LoginContext loginContext = new Dao.LogDbContexts.LoginContext();

        /// <summary>
        /// PhoneLogin
        /// </summary>
        /// <param name="dyc"></param>
        /// <returns></returns>
        [Actions.ServiceMethodExecuter]
        [Actions.WatchNet]
        public Entity.ServiceResult PhoneLogin(dynamic dyc)
        {
            Entity.ServiceResult result = new Entity.ServiceResult();
            try
            {
                // The plain serialization is the default log text. It is replaced only when the
                // payload's string form parses as a JSON object that has a certificate property.
                // If parsing throws a JsonException, the error is swallowed and this default is
                // kept.
                string requestLog = Newtonsoft.Json.JsonConvert.SerializeObject(dyc);
                Newtonsoft.Json.Linq.JObject logObject = null;
                try { logObject = Newtonsoft.Json.Linq.JObject.Parse(Convert.ToString((object)dyc)); } catch (Newtonsoft.Json.JsonException) { }
                if (logObject != null && logObject["certificate"] != null)
                {
                    // Masks the credential so the saved request log never shows the certificate
                    // value from the parsed object.
                    logObject["certificate"] = "***";
                    requestLog = logObject.ToString(Newtonsoft.Json.Formatting.None);
                }
                this.loginContext.SaveLog("1", string.Format("请求参数:{0}", requestLog), "PhoneLogin");
                // The result is held as dynamic, so the property reads and the call to the manager
                // are bound at run time.
                dynamic data1 = Newtonsoft.Json.JsonConvert.DeserializeObject<PhoneLoginModel>(dyc.ToString());
                // The required fields are checked in a fixed order: identitykey, certificate,
                // identitytype, platfromcode, then yztype. The first empty one (null or "")
                // returns errorCode "1" and IsSuccess false.
                if (string.IsNullOrEmpty(data1.identitykey))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "等三方应用的唯一标识为空";
                    result.IsSuccess = false;
                    Utils.LogHelper.Error("等三方应用的唯一标识为空", "PhoneLogin", false);
                    return result;
                }
                if (string.IsNullOrEmpty(data1.certificate))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "秘钥凭证为空";
                    result.IsSuccess = false;
                    Utils.LogHelper.Error("秘钥凭证为空", "PhoneLogin", false);
                    return result;
                }
                if (string.IsNullOrEmpty(data1.identitytype))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "账号密码登录或手机短信登录为空";
                    result.IsSuccess = false;
                    Utils.LogHelper.Error("账号密码登录或手机短信登录为空", "PhoneLogin", false);
                    return result;
                }
                if (string.IsNullOrEmpty(data1.platfromcode))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "登录平台为空";
                    result.IsSuccess = false;
                    Utils.LogHelper.Error("登录平台为空", "PhoneLogin", false);
                    return result;
                }
                if (string.IsNullOrEmpty(data1.yztype))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "手机模式为空";
                    result.IsSuccess = false;
                    Utils.LogHelper.Error("手机模式为空", "PhoneLogin", false);
                    return result;
                }
                // The cashier role is optional. When it is given, it is written to the
                // process-wide runtime context before the authorization check, so it stays set
                // even if the login later fails. MainPosIp is updated only for role "2" with a
                // non-empty connectedmainip.
                if (!string.IsNullOrEmpty(data1.cashierrole))
                {
                    FendaTec.Common.RuntimeContext.Instance.PosCashierRole = data1.cashierrole;
                    if (data1.cashierrole == "2" && !string.IsNullOrEmpty(data1.connectedmainip))
                    {
                        FendaTec.Common.RuntimeContext.Instance.MainPosIp = data1.connectedmainip;
                    }
                }
                //判断是否安装包授权
                var ret = new LoginExpand.OemLoginService().CheckOemValid();
                // On this path only IsSuccess and the message are set, so errorCode keeps its
                // default.
                if (ret.IsSuccess == false)
                {
                    result.IsSuccess = false;
                    result.ErrorMessge = "当前安装包已停用，请联系管理员";
                    return result;
                }
                var rr = evderiaManager.PhoneLogin(data1);
                var temprr = Newtonsoft.Json.JsonConvert.DeserializeObject<UserResult>(rr.Result);
                // If the reply deserializes to null, the untouched default result is returned.
                if (temprr != null)
                {
                    // Success is a string comparison, so only the exact value "1" counts. A reply
                    // with success "1" but no data succeeds with Data left unset.
                    if (temprr.success == "1")
                    {
                        result.IsSuccess = true;
                        UserData tempu = new UserData();
                        if (temprr.data != null)
                        {
                            tempu.user = temprr.data.user;
                            tempu.status = temprr.data.status;
                            result.Data = tempu;
                        }
                    }
                    else
                    {
                        result.IsSuccess = false;
                    }
                    // The error code and message are copied from the reply on both success and
                    // failure.
                    result.errorCode = temprr.errorCode;
                    result.ErrorMessge = temprr.errorMsg;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the result is returned with whatever fields were
                // already assigned.
                Utils.LogHelper.Error("PhoneLogin接口异常", ex, "", false);
                return result;
            }
        }
    }
}
