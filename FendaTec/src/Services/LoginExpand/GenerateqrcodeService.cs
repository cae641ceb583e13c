/*
 * Handles a request to generate a QR code for scanning into the POS. It logs the incoming payload,
 * parses it, and records the cashier role and main POS IP in the shared RuntimeContext. It then
 * passes the request to evderiaManager and parses the reply text. The reply's success flag, data
 * and error details are mapped onto a ServiceResult.
 */
using log4net;
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 银响力app 扫描二维码进入pos 获取二维码数据
    /// </summary>
    [ServiceMapper(Mapper = "generateqrcode")]
    public class GenerateqrCodeService : ServiceSupplyLogic
    {
        private LoginContext loginContext = new LoginContext();

        private EvderiaManager evderiaManager = new EvderiaManager();

        [ServiceMethodExecuter, WatchNet]
        public ServiceResult GenerateqrCode(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", String.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "GenerateqrCode");
                var request = JsonConvert.DeserializeObject<GenerateqrCodeRequest>(dyc.ToString());
                // The role goes into shared runtime state before the manager call. An empty or
                // missing role leaves earlier values untouched.
                if (!string.IsNullOrEmpty(request.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = request.cashierrole;
                    // The main POS IP is stored only for role "2" with a non-empty IP. Otherwise
                    // the previous MainPosIp stays.
                    if (request.cashierrole == "2" && !string.IsNullOrEmpty(request.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = request.connectedmainip;
                    }
                }
                var returnStr =  evderiaManager.GenerateqrCode(request);

                var returnData = JsonConvert.DeserializeObject<GenerateqrCodeResult>(returnStr.Result);
                // When the reply parses to null, the new ServiceResult is returned without any
                // field being set here.
                if (returnData != null)
                {
                    // Only the exact string "1" counts as success. Any other value, including
                    // null, marks failure.
                    if (returnData.success == "1")
                    {
                        serviceResult.IsSuccess = true;
                        if (returnData.data != null)
                        {
                            serviceResult.Data = returnData.data;
                        }
                    }
                    else
                    {
                        serviceResult.IsSuccess = false;
                    }

                    // The error code and message are copied in both branches, so a successful
                    // reply can still carry them.
                    serviceResult.errorCode = returnData.errorCode;
                    serviceResult.ErrorMessge = returnData.errorMsg;
                }
                return serviceResult;
            }
            catch (Exception e)
            {
                // Exceptions from parsing, logging or the manager call end here. The result gets a
                // fixed message, and IsSuccess is not set here.
                LogHelper.Error("银响力APP扫码登录-生成二维码唯一标识异常", e);
                serviceResult.ErrorMessge = "银响力APP扫码登录-生成二维码唯一标识异常";
                return serviceResult;

            }

        }

    }
}
