/*
 * Serves the "getshoplist" request by logging the incoming arguments, parsing them into
 * GetShopModel and storing the cashier role and main POS address in RuntimeContext. It then asks
 * EvderiaManager for the shop list, parses the reply's Result string as ShopResult and copies its
 * outcome and paging data into a ServiceResult. The response is logged before it is returned, and
 * any exception is logged and swallowed.
 */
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
    /// 获取门店列表的接口
    /// </summary>
    [ServiceMapper(Mapper = "getshoplist")]
    public class ShopListService : ServiceSupplyLogic
    {
        private EvderiaManager evderiaManager = new EvderiaManager();

        LoginContext loginContext = new LoginContext();

        /// <summary>
        /// 获取门店列表
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter]
        [WatchNet]
        public ServiceResult GetShopList(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                loginContext.SaveLog("1", "请求参数:" + JsonConvert.SerializeObject(dyc), "GetShopList");
                //解析参数
                dynamic argsda = JsonConvert.DeserializeObject<GetShopModel>(dyc.ToString());
                // A null or empty role leaves the previously stored role and main IP untouched.
                if (!string.IsNullOrEmpty(argsda.cashierrole))
                {
                    RuntimeContext.Instance.PosCashierRole = argsda.cashierrole;
                    // Only role "2" with a non-empty connectedmainip updates MainPosIp; other
                    // roles keep the stored address.
                    if (argsda.cashierrole == "2" && !string.IsNullOrEmpty(argsda.connectedmainip))
                    {
                        RuntimeContext.Instance.MainPosIp = argsda.connectedmainip;
                    }
                }
                //请求远程
                dynamic result1 = evderiaManager.GetShopList(argsda);
                dynamic data1 = JsonConvert.DeserializeObject<ShopResult>(result1.Result);
                // If the reply parses to null, the result goes back with no data, error code or
                // message set.
                if (data1 != null)
                {
                    if (data1.success == "1")
                    {
                        result.IsSuccess = true;
                        ShopData data = new ShopData();
                        // With success "1" but no data block, IsSuccess is true while Data stays
                        // unset.
                        if(data1.data != null)
                        {
                            data.list = data1.data.list;
                            data.page = data1.data.page;
                            data.pageSize = data1.data.pageSize;
                            data.totalRecords = data1.data.totalRecords;
                            result.Data = data;
                        }
                    }
                    else
                    {
                        result.IsSuccess = false;
                    }
                    // Error code and message are copied whether or not the call succeeded.
                    result.errorCode = data1.errorCode;
                    result.ErrorMessge = data1.errorMsg;
                }
                loginContext.SaveLog("1", "GetShopList接口响应:" + JsonConvert.SerializeObject(result), "GetShopList");
                //返回
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetShopList接口异常", ex);
                // The result is returned as filled so far, so a failure after IsSuccess was set
                // still reports success.
                return result;
            }
        }
    }
}
