/*
 * Handles the "selectbranch" service request that selects or switches the store a device logs
 * into. SelectBranch logs the raw request and turns it into a SelectBranchModel. It rejects the
 * request if the branch code, device unique code or device type is empty, and may update the
 * shared RuntimeContext cashier settings. It then passes the model to EvderiaManager.SelectBranch
 * and copies the parsed reply into the returned ServiceResult, logging each stage through
 * LoginContext.SaveLog.
 */
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Dao.LogDbContexts;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;


namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 选择门店/切换门店
    /// </summary>
    [ServiceMapper(Mapper = "selectbranch")]
    public class SelectBranchService : ServiceSupplyLogic
    {
        /// <summary>
        /// Performs the actual branch selection; its raw reply carries JSON text in Result.
        /// </summary>
        EvderiaManager evderiaManager = new EvderiaManager();
        private LoginContext loginContext = new LoginContext();

        /// <summary>
        /// 选择门店/切换门店
        /// </summary>
        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult SelectBranch(dynamic dyc)
        {
            // Fields set here before any exception are what the catch block returns.
            ServiceResult or = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", $"请求参数:{JsonConvert.SerializeObject(dyc)}", "SelectBranch");

                // The dynamic argument's ToString must give JSON text for this to parse.
                SelectBranchModel branchData = JsonConvert.DeserializeObject<SelectBranchModel>(dyc.ToString());

                // Checks run in this order: branch code, device code, device type. The first empty
                // one returns errorCode "1".
                if (string.IsNullOrEmpty(branchData.branchcode))
                {
                    or.errorCode = "1";
                    or.ErrorMessge = "门店编码为空";
                    or.IsSuccess = false;
                    LogHelper.Error("门店编码为空", "SelectBranch", false);
                    return or;
                }

                if (string.IsNullOrEmpty(branchData.deviceuniquecode))
                {
                    or.errorCode = "1";
                    or.ErrorMessge = "设备编码为空";
                    or.IsSuccess = false;
                    LogHelper.Error("设备编码为空", "SelectBranch", false);
                    return or;
                }

                if (string.IsNullOrEmpty(branchData.devicetype))
                {
                    or.errorCode = "1";
                    or.ErrorMessge = "设备类型为空";
                    or.IsSuccess = false;
                    LogHelper.Error("设备类型为空", "SelectBranch", false);
                    return or;
                }

                
                // The cashier role is written to process-wide state before the remote call, so it
                // stays changed even if that call fails.
                if (!string.IsNullOrEmpty(branchData.cashierrole))
                {
                    //当传了收银模式时才改变门店下设备收银模式
                    RuntimeContext.Instance.PosCashierRole = branchData.cashierrole;
                    // MainPosIp is replaced only for role "2" with a non-empty IP; otherwise the
                    // earlier value stays.
                    if (branchData.cashierrole == "2" &&
                        !string.IsNullOrEmpty(branchData.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = branchData.connectedmainip;
                    }
                }
                
                dynamic or2 = evderiaManager.SelectBranch(branchData);
                loginContext.SaveLog("1", $"SelectBranch接口响应:{JsonConvert.SerializeObject(or2)}", "SelectBranch");
                // A JSON null reply yields null here and takes the else branch below.
                var or3 = JsonConvert.DeserializeObject<SelectBranchResult>(or2.Result);

                if (or3 != null)
                {
                    // The success flag is compared as the string "1", so any other value, null
                    // included, counts as failure.
                    if (or3.success == "1")
                    {
                        or.IsSuccess = true;
                        SelectBranchData branchdata = new SelectBranchData();
                        if (or3.data != null)
                        {

                            branchdata = or3.data;
                            or.Data = branchdata;
                        }
                    }
                    else
                    {
                        or.IsSuccess = false;
                    }
                    // The reply's error code and message are passed through whether or not it
                    // succeeded.
                    or.errorCode = or3.errorCode;
                    or.ErrorMessge = or3.errorMsg;

                }
                else
                {
                    // With no parsed reply, IsSuccess and errorCode keep their defaults, and a
                    // message is set only when a cashier role was sent.
                    if (!string.IsNullOrEmpty(branchData.cashierrole))
                    {
                        or.ErrorMessge = "登录失败，请检查收银模式";
                    }
                }
             
                loginContext.SaveLog("1", "选择门店/切换门店登录最终返回:" + JsonConvert.SerializeObject(or), "SelectBranch");
                return or;
            }
            catch (Exception ex)
            {
                // The exception is only logged, not added to the returned result.
                LogHelper.Error("SelectBranch接口异常", ex, "", false);
                return or;
            }
        }
    }
}
