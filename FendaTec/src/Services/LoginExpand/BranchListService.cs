/*
 * Serves branch-list requests: it turns the dynamic payload into a BranchModel, rejects it if the
 * page size or page is empty, and may store the cashier role and main POS IP in the shared
 * RuntimeContext singleton. It then asks EvderiaManager for the branch list and copies the paged
 * reply into a ServiceResult. Only runs that reach the end write the request and result through
 * LoginContext.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Reflection;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Dao.LogDbContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
namespace FendaTec.Services.LoginExpand
{
    [ServiceMapper(Mapper = "getbranchlist")]
    public class BranchListService : ServiceSupplyLogic
    {
        private EvderiaManager evderiaManager = new EvderiaManager();
        private LoginContext loginContext = new LoginContext();

        /// <summary>
        /// 获取分支机构
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult GetBranchList(dynamic dyc)
        {
            // Created before the try so the catch can return it in whatever state it had when the
            // exception was thrown.
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                var obj = JsonConvert.DeserializeObject<BranchModel>(dyc.ToString());
                // Page size is checked before page, so a payload missing both reports only the
                // page-size error.
                if (string.IsNullOrEmpty(obj.pageSize))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "每页条数为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("每页条数为空", "PhoneLogin");
                    return serviceResult;
                }

                if (string.IsNullOrEmpty(obj.page))
                {
                    serviceResult.errorCode = "1";
                    serviceResult.ErrorMessge = "页码d为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Error("页码为空", "PhoneLogin");
                    return serviceResult;
                }

                // RuntimeContext is only written when a role is sent; otherwise earlier values
                // stay. MainPosIp is set only for role "2" with a non-empty IP.
                if (!string.IsNullOrEmpty(obj.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = (string)obj.cashierrole;
                    if (obj.cashierrole == "2" && !string.IsNullOrEmpty(obj.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = (string)obj.connectedmainip;
                    }
                }

                var strResult = evderiaManager.GetBranchList(obj);
                // If this yields null, the result keeps its initial fields and goes out without
                // success or error details.
                var branchResult = JsonConvert.DeserializeObject<BranchResult>(strResult.Result);

                if (branchResult != null)
                {
                    if (branchResult.success == "1")
                    {
                        serviceResult.IsSuccess = true;
                        BranchData branchData = new BranchData();
                        // A success reply with null data still sets IsSuccess true but leaves Data
                        // unset.
                        if (branchResult.data != null)
                        {
                            branchData.list = branchResult.data.list;
                            branchData.page = branchResult.data.page;
                            branchData.pageSize = branchResult.data.pageSize;
                            branchData.totalRecords = branchResult.data.totalRecords;
                            serviceResult.Data = branchData;
                        }
                    }
                    else
                    {
                        serviceResult.IsSuccess = false;
                    }
                    // The reply's error code and message are copied on success and failure alike.
                    serviceResult.errorCode = branchResult.errorCode;
                    serviceResult.ErrorMessge = branchResult.errorMsg;
                }
                // Validation failures and exceptions return earlier, so they never reach this log.
                loginContext.SaveLog("1", string.Format(" 请求参数:{0} GetBranchList最终返回:{1}", JsonConvert.SerializeObject(dyc), JsonConvert.SerializeObject(serviceResult)), MethodInfo.GetCurrentMethod().Name);
                return serviceResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetBranchList接口异常", ex);
                return serviceResult;
            }
        }

    }
}
