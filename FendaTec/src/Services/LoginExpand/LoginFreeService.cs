/*
 * Decides whether a device can skip the login screen by reusing a stored login record. A dynamic
 * request is logged, copied into a typed model and checked for required fields. The cashier role,
 * and for role "2" the main POS IP, are written into the shared RuntimeContext singleton. After an
 * OEM validity check, the stored record is looked up; if one exists, its shop and branch codes are
 * passed to SelectBranch. In the response, state "1" means login data is returned and state "0"
 * means the caller should fall back to a normal login.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 免登录的逻辑
    /// </summary>
    [ServiceMapper(Mapper = "loginfree")]
    public class LoginFreeService : ServiceSupplyLogic
    {

        /// <summary>
        /// Helpers created once per service instance; loginContext writes both the request log and
        /// the final-response log.
        /// </summary>
        LoginContext loginContext = new LoginContext();
        LoginFreeManager loginFreeManager = new LoginFreeManager();
        SelectShopService selectShopService = new SelectShopService();
        SelectBranchService selectBranchService = new SelectBranchService();


        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult LoginFree(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "免登录");
                // The JSON round trip copies the dynamic input into LoginFreeModel, but the result
                // is kept as dynamic, so every member read below is resolved at runtime.
                dynamic dycs = JsonConvert.DeserializeObject<LoginFreeModel>(JsonConvert.SerializeObject(dyc));
                if (string.IsNullOrEmpty(dycs.logintype))
                {
                    serviceResult.ErrorMessge = "登录类型为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("登录类型为空", "LoginFree");
                    return serviceResult;
                }
                // This check fails only when both account and shopcode are empty; either one is
                // enough.
                if (string.IsNullOrEmpty(dycs.account) && string.IsNullOrEmpty(dycs.shopcode))
                {
                    serviceResult.ErrorMessge = "店铺code为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("店铺code为空", "LoginFree");
                    return serviceResult;
                }
                if (string.IsNullOrEmpty(dycs.deviceuniquecode))
                {
                    serviceResult.ErrorMessge = "deviceuniquecode为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("deviceuniquecode为空", "LoginFree");
                    return serviceResult;
                }
                if (string.IsNullOrEmpty(dycs.devicetype))
                {
                    serviceResult.ErrorMessge = "devicetype为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("devicetype为空", "LoginFree");
                    return serviceResult;
                }
                // These runtime values are set before the OEM and record checks, so they stay set
                // even if a later step returns a failure.
                if (!string.IsNullOrEmpty(dycs.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = dycs.cashierrole;
                    if (dycs.cashierrole == "2")
                    {
                        if (!string.IsNullOrEmpty(dycs.connectedmainip))
                        {
                            RuntimeContext.Instance.MainPosIp = dycs.connectedmainip;
                        }
                    }
                }
                LoginFreeResponse loginFreeResponse = new LoginFreeResponse();
                var oem = new OemLoginService().CheckOemValid();
                if (!oem.IsSuccess)
                {
                    serviceResult.Data = loginFreeResponse;
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "当前安装包已停用，请联系管理员";
                    return serviceResult;
                }
                // A null result is not an error: it returns success with state "0" so the caller
                // shows the normal login.
                var result = loginFreeManager.GetLoginFreee(dycs);
                if (result == null)
                {
                    loginFreeResponse.state = "0";
                    serviceResult.Data = loginFreeResponse;
                    serviceResult.IsSuccess = true;
                    serviceResult.ErrorMessge = "暂无历史登录记录";
                    return serviceResult;
                }
                // Role "2" stops here once a stored record is confirmed. It also returns state
                // "0", with a message that prompts shop selection, instead of selecting the branch
                // automatically.
                if (!string.IsNullOrEmpty(dycs.cashierrole) && dycs.cashierrole == "2")
                {
                    loginFreeResponse.state = "0";
                    serviceResult.Data = loginFreeResponse;
                    serviceResult.IsSuccess = true;
                    serviceResult.ErrorMessge = "选择门店";
                    return serviceResult;
                }
                // Shop and branch codes come from the stored record, while device, access and
                // cashier fields come from the current request. The anonymous object is turned
                // into a JSON object so SelectBranch gets the same dynamic shape as an external
                // call.
                var dynamic1 = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new
                {
                    account_id = dycs.account_id,
                    toshopcode = result.shopcode,
                    branchcode = result.branchcode,
                    deviceuniquecode = dycs.deviceuniquecode,
                    devicetype = dycs.devicetype,
                    access_code = dycs.access_code,
                    mt_shop_id = dycs.mt_shop_id,
                    cashierrole = dycs.cashierrole,
                    maincashierflag = dycs.maincashierflag,
                    maincashierip = dycs.maincashierip,
                }));
                // serviceResult is replaced by SelectBranch's result, so the errorCode read below
                // comes from that call.
                serviceResult = selectBranchService.SelectBranch(dynamic1);
                // A branch failure normally becomes a success with state "0" so the client can
                // fall back. The one exception is the "main cashier device already exists" code,
                // which stays a failure. When IsMaintain is 1, the message and error code are
                // overwritten with the maintenance values.
                if (!serviceResult.IsSuccess)
                {
                    loginFreeResponse.state = "0";
                    serviceResult.Data = loginFreeResponse;
                    serviceResult.IsSuccess = true;
                    if (serviceResult.errorCode == "main.cashier.device.already.exists")
                    {
                        serviceResult.IsSuccess = false;
                    }
                    serviceResult.ErrorMessge = "调用门店失败";
                    if (RuntimeContext.Instance.IsMaintain == 1)
                    {
                        serviceResult.ErrorMessge = "当前环境正在维护状态";
                        serviceResult.errorCode = "current.env.server.maintenance";
                    }
                    loginContext.SaveLog("2", string.Format("调用门店失败 请求参数{0}", dynamic1), "LoginFree");
                    return serviceResult;
                }

                loginFreeResponse.logintype = result.logintype;
                loginFreeResponse.shopcode = result.shopcode;
                loginFreeResponse.branchcode = result.branchcode;
                loginFreeResponse.username = result.username;
                loginFreeResponse.password = result.password;
                loginFreeResponse.phone = result.phone;
                loginFreeResponse.createtime = result.createtime.ToString();
                loginFreeResponse.state = "1";
                // SelectBranch's Data is copied into SelectBranchData to read access_code and
                // registration info. If deserialization returns null, an empty object is used
                // instead.
                if (serviceResult.Data != null)
                {
                   var repose = JsonConvert.DeserializeObject<SelectBranchData>(JsonConvert.SerializeObject(serviceResult.Data)) ?? new SelectBranchData();
                    loginFreeResponse.access_code = repose.access_code;
                    loginFreeResponse.regiesterinfo = repose.regiesterinfo;
                }
                serviceResult.Data = loginFreeResponse;
                serviceResult.IsSuccess = true;
                serviceResult.ErrorMessge = "查询成功";
                // The password is masked only while the result is serialized for the log. Because
                // Data holds this same object, it must be restored afterwards so the caller still
                // receives the real value.
                string password = loginFreeResponse.password;
                loginFreeResponse.password = "******";
                loginContext.SaveLog("1", "免登录最终返回:" + JsonConvert.SerializeObject(serviceResult), "免登录");
                loginFreeResponse.password = password;
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any exception returns an empty response with IsSuccess false, unlike the
                // no-record path, which reports success.
                serviceResult.Data = new LoginFreeResponse();
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "免登录查询异常";
                LogHelper.Error("免登录查询异常", ex, "", false);
                return serviceResult;
            }
        }
    }
}
