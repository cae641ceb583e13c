/*
 * Starts a payment for an existing bill identified by ticket code. The raw request JSON is read
 * three times: as a typed request, as a pay-detail record and, for remote payments, as a flat
 * string dictionary that is forwarded to the payment endpoint. Once the bill is found and its
 * status accepted, the prepay and table-paying flags are updated first. Then either the pay detail
 * is stored locally and an immediate result is returned, or the remote call runs and the detail is
 * stored only if that call succeeds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    [ServiceMapper(Mapper = "terminalpay")]
    public class TerminalPayService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            // The raw request is logged before parsing, so malformed input still leaves a record.
            LogHelper.AddTableLog("terminalpay", obj.ToString());
            ServiceResult serviceResult = new ServiceResult();
            BillEntityManager billEntityManager = new BillEntityManager(LoginUserManager.Instance.UserEntity);
            RestaurantTableConfigManager restaurantTableConfigManager = new RestaurantTableConfigManager();
            try
            {
                TerminalPayRequest terminalPayRequest = JsonConvert.DeserializeObject<TerminalPayRequest>(obj.ToString());
                BillEntity billInfoByTicketCode = billEntityManager.GetBillInfoByTicketCode(terminalPayRequest.ticketcode);
                if (billInfoByTicketCode == null)
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "订单不存在";
                    return serviceResult;
                }
                // Only bills whose orderstatus is "0", "7" or "15" may be paid; any other value,
                // including null, is rejected before anything is written.
                if (!(billInfoByTicketCode.orderstatus == "0" || billInfoByTicketCode.orderstatus == "7" || billInfoByTicketCode.orderstatus == "15"))
                {
                    serviceResult.IsSuccess = false;
                    serviceResult.ErrorMessge = "支付状态不正确";
                    return serviceResult;
                }
                // Either condition sends the payment down the local-only branch, which never
                // contacts the remote endpoint.
                bool localPayOnly = terminalPayRequest.codetype == "2" || terminalPayRequest.paytypecode == "60000";
                // These two updates run before the branch is chosen, so they have already taken
                // effect if the remote call later reports failure.
                if (terminalPayRequest.isprepay == "0")
                {
                    billEntityManager.UpdateOrderIsPrePayStatus(terminalPayRequest.ticketcode);
                }
                // A missing or empty salebilloffsetflag is treated the same as "0".
                if (string.IsNullOrEmpty(terminalPayRequest.salebilloffsetflag) || terminalPayRequest.salebilloffsetflag == "0")
                {
                    restaurantTableConfigManager.UpdateTableIsPaying(terminalPayRequest.ticketcode);
                }
                PayDetailEntity payDetailEntity = JsonConvert.DeserializeObject<PayDetailEntity>(obj.ToString());
                // The pay detail is saved with the request's values as they are, and the caller
                // gets a built response with orderstatus "5" instead of remote data.
                if (localPayOnly)
                {
                    new PayDetailEntityManager().SaveOrUpdatePayDetail(payDetailEntity);
                    QueryTerminalStatusResponse data = new QueryTerminalStatusResponse();
                    data.ticketcode = terminalPayRequest.ticketcode;
                    data.apiordercode = terminalPayRequest.apiordercode;
                    data.orderstatus = "5";
                    serviceResult.Data = data;
                    serviceResult.IsSuccess = true;
                    return serviceResult;
                }
                // Every top-level field of the request is forwarded unchanged; for billsource "1",
                // Dictionary.Add throws if the request already carries one of the added keys,
                // which ends in the catch below.
                Dictionary<string, string> dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.ToString());
                if (terminalPayRequest.billsource == "1")
                {
                    UserEntity userEntity = LoginUserManager.Instance.UserEntity;
                    dictionary.Add("access_code", userEntity.access_code);
                    dictionary.Add("account_id", LoginUserManager.Instance.UserEntity.account_id);
                    dictionary.Add("appcode", "stableposv5_h5-1");
                    dictionary.Add("mt_shop_id", userEntity.access_code);
                }
                CommonHttpResponse commonHttpResponse = new EvderiaManager().Terminalpay(dictionary);
                dynamic val = JsonConvert.DeserializeObject(commonHttpResponse.Result);
                LogHelper.Info("Terminalpay rsp:" + commonHttpResponse.Result, "", false);
                // The remote reply counts as successful only when its success field renders as the
                // string "1"; otherwise its errorMsg is logged and returned to the caller.
                if (!"1".Equals(val.success.ToString()))
                {
                    string text = string.Format("Terminalpay异常： {0} ", (object)val.errorMsg.ToString());
                    LogHelper.Error(text, "【支付】", false);
                    serviceResult.ErrorMessge = val.errorMsg.ToString();
                    serviceResult.IsSuccess = false;
                    return serviceResult;
                }
                // Only after remote success is ispay set to "0" and the detail saved, overriding
                // whatever the request sent.
                payDetailEntity.ispay = "0";
                new PayDetailEntityManager().SaveOrUpdatePayDetail(payDetailEntity);
                // The remote data object is passed through as-is; if it is absent, Data stays
                // unset while IsSuccess is still true.
                if (val != null && val.data != null)
                {
                    serviceResult.Data = val.data;
                }
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            catch (Exception ex)
            {
                // Any exception, from parsing, a lookup, a save or the remote call, becomes a
                // failed result whose message is the exception text prefixed with "系统异常:".
                LogHelper.Error("saveShopCart err", ex, "", false);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "系统异常:" + ex.Message;
                return serviceResult;
            }
        }
    }
}
