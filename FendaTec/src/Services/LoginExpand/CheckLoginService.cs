/*
 * Answers a polling request asking whether a login QR code has expired or the user has confirmed
 * the login. The handler logs the raw request and deserializes it. It may copy the cashier role
 * and main terminal IP into the shared RuntimeContext singleton. It then forwards the request to
 * EvderiaManager.CheckLogin and maps that JSON reply onto a ServiceResult.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 银响力App扫码登录-轮询二维码是否过期/用户是否已确认登录
    /// </summary>
    [ServiceMapper(Mapper = "checklogin")]
    public class CheckLoginService : ServiceSupplyLogic
    {
        LoginContext loginContext = new LoginContext();
        private EvderiaManager evderiaManager = new EvderiaManager();

        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult CheckLogin(dynamic dyc)
        {
            ServiceResult sr = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", $"请求参数:{JsonConvert.SerializeObject(dyc)}", "CheckLogin");

                // dyc.ToString() must yield JSON for CheckLoginRequest; malformed input throws and
                // ends in the catch block.
                var checkLoginRequest = JsonConvert.DeserializeObject<CheckLoginRequest>(dyc.ToString());

                //已登录的情况下需校验收银权限
                if (!string.IsNullOrEmpty(checkLoginRequest.cashierrole))
                {

                    // This is written to the process-wide RuntimeContext before the remote call,
                    // so it persists for later requests even if this call fails.
                    RuntimeContext.Instance.PosCashierRole = checkLoginRequest.cashierrole;

                    //有收银权限的情况下判断当前收银终端打开的是不是店铺的主控终端,赋值给RuntimeContext
                    if (string.Equals(checkLoginRequest.cashierrole, "2"))
                    {
                        // MainPosIp is only overwritten for role "2" with a non-empty IP;
                        // otherwise any earlier value stays.
                        if (!string.IsNullOrEmpty(checkLoginRequest.connectedmainip))
                        {
                            RuntimeContext.Instance.MainPosIp = checkLoginRequest.connectedmainip;
                        }
                    }
                }
                var operaterBody = evderiaManager.CheckLogin(checkLoginRequest);

                var dynamicObj = JsonConvert.DeserializeObject<CheckLoginResult>(operaterBody.Result);

                // A null reply returns sr exactly as constructed.
                if (dynamicObj != null)
                {
                    // Success is the string "1"; any other value, including null, is a failure.
                    if (string.Equals(dynamicObj.success, "1"))
                    {
                        sr.IsSuccess = true;
                        if (dynamicObj.data != null)
                        {
                            sr.Data = dynamicObj.data;
                        }
                    }
                    else
                    {
                        sr.IsSuccess = false;
                    }
                    // Error code and message are copied on success and failure alike.
                    sr.errorCode = dynamicObj.errorCode;
                    sr.ErrorMessge = dynamicObj.errorMsg;
                }
                return sr;
            }

            catch (Exception ex)
            {
                LogHelper.Error("银响力APP扫码登录-轮询二维码是否过期/用户是否已确认登录异常", ex);
                // Only the message is set here; sr is otherwise as constructed.
                sr.ErrorMessge = "银响力APP扫码登录-轮询二维码是否过期/用户是否已确认登录异常";
                return sr;
            }
        }
    }
}
