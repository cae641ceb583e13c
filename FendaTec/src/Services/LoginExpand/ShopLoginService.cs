/*
 * Handles a merchant-code login request. It logs the incoming JSON with any password value masked,
 * then checks that five required fields are non-empty. It records the cashier role, and for role
 * "2" the main POS IP, in the shared runtime context, and confirms the install package is still
 * valid. It then forwards the request to the manager and maps the JSON reply into a ServiceResult.
 * Validation failures return straight away with IsSuccess false, and the final result is logged
 * before it is returned.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 商户号登录
    /// </summary>
    [ServiceMapper(Mapper = "shoplogin")]
    public class ShopLoginService : ServiceSupplyLogic
    {
        Manager.EvderiaManager evderiaManager = new Manager.EvderiaManager();
        FendaTec.Dao.LogDbContexts.LoginContext loginContext = new Dao.LogDbContexts.LoginContext();

        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult ShopLogin(dynamic dyc)
        {
            ServiceResult se = new ServiceResult();
            try
            {
                Newtonsoft.Json.Linq.JObject logParams = Newtonsoft.Json.Linq.JObject.Parse(dyc.ToString());
                // Only the logged copy is masked; dyc itself is deserialized unchanged below, so
                // the manager still receives the real password.
                if (logParams["password"] != null) logParams["password"] = "******";
                loginContext.SaveLog("1", $"请求参数:{logParams.ToString(Newtonsoft.Json.Formatting.None)}", "ShopLogin");

                // The same input is parsed a second time into ScanLoginModel but held as dynamic,
                // so the property checks below bind at runtime.
                dynamic dyUser = Newtonsoft.Json.JsonConvert.DeserializeObject<ScanLoginModel>(dyc.ToString());
                //验证商户账号、员工账号、收银员角色（是否满足身份条件：如增值服务中的）
                if (string.IsNullOrEmpty(dyUser.shopcode))
                {
                    se.errorCode = "1";
                    se.ErrorMessge = "商户编码为空";
                    se.IsSuccess = false;
                    Utils.LogHelper.Error($"商户编码为空", "ShopLogin", false);
                    return se;
                }
                if (string.IsNullOrEmpty(dyUser.username))
                {
                    se.errorCode = "1";
                    se.ErrorMessge = "员工号为空";
                    se.IsSuccess = false;
                    Utils.LogHelper.Error($"员工号为空", "ShopLogin", false);
                    return se;
                }
                if (string.IsNullOrEmpty(dyUser.password))
                {
                    se.errorCode = "1";
                    se.ErrorMessge = "密码（MD5加密）为空";
                    se.IsSuccess = false;
                    Utils.LogHelper.Error($"密码（MD5加密）为空", "ShopLogin", false);
                    return se;
                }
                if (string.IsNullOrEmpty(dyUser.devicetype))
                {
                    se.errorCode = "1";
                    se.ErrorMessge = "设备类型为空";
                    se.IsSuccess = false;
                    Utils.LogHelper.Error($"设备类型为空", "ShopLogin", false);
                    return se;
                }
                if (string.IsNullOrEmpty(dyUser.deviceuniquecode))
                {
                    se.errorCode = "1";
                    se.ErrorMessge = "设备唯一编码为空";
                    se.IsSuccess = false;
                    Utils.LogHelper.Error($"设备唯一编码为空", "ShopLogin", false);
                    return se;
                }
                // RuntimeContext.Instance is shared, so these values outlive this call; an empty
                // cashierrole leaves any earlier role in place.
                if (!string.IsNullOrEmpty(dyUser.cashierrole))
                {
                    FendaTec.Common.RuntimeContext.Instance.PosCashierRole = (string)dyUser.cashierrole;
                    // The main POS IP is stored only when the role is exactly "2" and
                    // connectedmainip is non-empty.
                    if (dyUser.cashierrole == "2" && !string.IsNullOrEmpty(dyUser.connectedmainip))
                    {
                        FendaTec.Common.RuntimeContext.Instance.MainPosIp = (string)dyUser.connectedmainip;
                    }

                }
                //验证更新包后检查企业是否被停用
                OemLoginService OemLoginService = new OemLoginService();
                // This runs after field validation but before the remote login, so a disabled
                // package blocks login even with valid credentials; this path sets no errorCode.
                var _oemResult = OemLoginService.CheckOemValid();
                if (!_oemResult.IsSuccess)
                {
                    se.IsSuccess = false;
                    se.ErrorMessge = "当前安装包已停用，请联系管理员";
                    return se;
                }
                var dyData = evderiaManager.ShopLogin(dyUser);
                // If the reply deserializes to null, se is returned with no status or message
                // copied from it.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ScanLoginResult>(dyData.Result);
                if (result != null)
                {
                    // Only the string "1" counts as success; se.Data stays unset when data is
                    // null, and errorCode and errorMsg are copied in both branches.
                    if (result.success == "1")
                    {
                        se.IsSuccess = true;
                        ShopLogin dyd = new ShopLogin();
                        if (result.data != null)
                        {
                            dyd = result.data;
                            se.Data = dyd;
                        }

                    }
                    else
                    {
                        se.IsSuccess = false;
                    }
                    se.errorCode = result.errorCode;
                    se.ErrorMessge = result.errorMsg;
                }
                // The serialized result includes any returned login data.
                loginContext.SaveLog("1", $"商户号登录最终返回:{Newtonsoft.Json.JsonConvert.SerializeObject(se)}", "ShopLogin");
                return se;
            }
            catch (Exception ex)
            {
                // Exceptions, such as malformed JSON in Parse, are logged and not rethrown; se is
                // returned with whatever fields were set before the failure.
                Utils.LogHelper.Error($"ShopLogin接口异常" + Newtonsoft.Json.JsonConvert.SerializeObject(ex), ex, "", false);
                return se;
            }
        }
    }
}
