/*
 * Handles a shop selection request: logs the raw input, rejects a missing account_id, records the
 * cashier role and main POS address in the shared runtime context, then asks the manager to select
 * the shop and parses its JSON reply. When the reply succeeds and reports a single branch, an
 * online check runs and can turn the result into a failure with its own error code. The outcome is
 * logged and returned, and any exception is logged and the result is returned as it stood.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 选择商户经营品牌用的SelectShop接口
    /// </summary>
    [ServiceMapper(Mapper = "selectshop")]
    public class SelectShopService : ServiceSupplyLogic
    {
        private EvderiaManager evderiaManager = new EvderiaManager();
        private FendaTec.Dao.LogDbContexts.LoginContext loginContext = new FendaTec.Dao.LogDbContexts.LoginContext();

        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult SelectShop(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", "请求参数:" + JsonConvert.SerializeObject(dyc),"SelectShop");

                // The incoming dynamic is turned back into JSON text and parsed into the typed
                // model, so its fields can be read by name below.
                dynamic input = JsonConvert.DeserializeObject<SelectShopModel>(dyc.ToString());
                if (string.IsNullOrEmpty(input.account_id))
                {
                    result.errorCode = "1";
                    result.ErrorMessge = "account_id为空";
                    result.IsSuccess = false;
                    LogHelper.Error("account_id为空", "PhoneLogin");
                    return result;
                }

                // The role is stored only when given, and the main POS address only for role "2"
                // with a non-empty address, so other roles keep any address stored earlier.
                if (!string.IsNullOrEmpty(input.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = input.cashierrole;
                    if (input.cashierrole == "2" && !string.IsNullOrEmpty(input.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = input.connectedmainip;
                    }
                }

                dynamic selectResult = evderiaManager.SelectShop(input);
                // selectResult.Result holds the reply's JSON text; if it parses to null, none of
                // the result fields below are set.
                dynamic selectshopres = JsonConvert.DeserializeObject<SelectShopResult>(selectResult.Result);

                if (selectshopres != null)
                {
                    if (selectshopres.success == "1")
                    {
                        result.IsSuccess = true;
                        SelectShopData item = new SelectShopData();
                        if (selectshopres.data != null)
                        {
                            item = selectshopres.data;
                            result.Data = item;
                            // Only single-branch shops get the online check.
                            if (selectshopres.data.singlebranch == "1")
                            {
                                dynamic checkResult = evderiaManager.OnlineCheck(selectshopres.data.branchcode, selectshopres.data.access_code);
                                dynamic onlineResult = JsonConvert.DeserializeObject<OnlineCheckRoot>(checkResult.Result);
                                LogHelper.Info($"onlineCheckResult:{JsonConvert.SerializeObject(onlineResult)}  res: {JsonConvert.SerializeObject(checkResult)}", "PhoneLogin");

                                // A missing check reply or data leaves the success in place;
                                // status "2" maps to "90099", any other non-"1" status to "20105",
                                // and the method returns early.
                                if (onlineResult != null && onlineResult.data != null && onlineResult.data.status != "1")
                                {
                                    result.IsSuccess = false;
                                    result.errorCode = onlineResult.data.status == "2" ? "90099" : "20105";
                                    result.ErrorMessge = onlineResult.data.errorMsg;
                                    return result;
                                }
                            }
                        }
                    }
                    else
                    {
                        result.IsSuccess = false;
                    }
                    // Reached on both success and failure, so the reply's own error code and
                    // message replace any earlier values.
                    result.errorCode = selectshopres.errorCode;
                    result.ErrorMessge = selectshopres.errorMsg;
                }
                loginContext.SaveLog("1", "选择商户时校验是否单店版或单门店最终返回:" + JsonConvert.SerializeObject(result), "SelectShop");
            }
            catch (Exception ex)
            {
                LogHelper.Error("SelectShop接口异常", ex);
            }
            return result;
        }
    }
}
