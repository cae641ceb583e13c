/*
 * Sends table operation records and bill cancellations to a remote service, but only when the
 * runtime network status is "1". Each method serializes its request to JSON, passes it to
 * EvderiaManager, and parses the returned Result string dynamically. A reply counts as successful
 * only when its success field reads "1"; otherwise its errorMsg is logged. SaveOperationRecords
 * returns a bool, while CancelBilling fills a ServiceResult with the error details.
 */
using System;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 联网相关的请求服务
    /// </summary>
    public partial class SyncOnlineService
    {
        /// <summary>
        /// 保存操作记录
        /// </summary>
        /// <param name="request"></param>
        public static bool SaveOperationRecords(TableOperationRecordsRequest request)
        {
            // 开启联网后执行远程操作
            if (FendaTec.Common.RuntimeContext.Instance.NetworkStatus != "1")
                return false;
            // The reply's fields are read by name at runtime, because the reply is parsed without
            // a typed model.
            var syncResult = new EvderiaManager().SaveOperationRecords(Newtonsoft.Json.JsonConvert.SerializeObject(request));
            dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(syncResult.Result);

            // Only "1" means success. ToString lets a numeric 1 and a string "1" both match;
            // anything else is logged and reported as false.
            if (!"1".Equals(jsonObj.success.ToString()))
            {
                LogHelper.Error(string.Format("SaveOperationRecords 异常： {0} ", jsonObj.errorMsg.ToString()), "【SaveOperationRecords】", false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取消账单
        /// </summary>
        public static ServiceResult CancelBilling(CancelBillingRequest request)
        {
            // The result starts as a failure, and each path below sets IsSuccess explicitly.
            var result = new ServiceResult
            {
                IsSuccess = false
            };

            // 开启联网后执行远程操作
            if (FendaTec.Common.RuntimeContext.Instance.NetworkStatus != "1")
            {
                // When offline, cancellation is reported as successful and skips the remote call,
                // unlike SaveOperationRecords, which returns false.
                result.IsSuccess = true;
                return result;
            }

            var syncResult = new EvderiaManager().CancelBilling(Newtonsoft.Json.JsonConvert.SerializeObject(request));
            dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(syncResult.Result);

            if (!"1".Equals(jsonObj.success.ToString()))
            {
                LogHelper.Error(string.Format("CancelBilling 异常： {0} ", jsonObj.errorMsg.ToString()), "【CancelBilling】", false);
                result.IsSuccess = false;
                // errorCode is taken straight from the dynamic reply and converted at runtime to
                // the property's type.
                result.errorCode = jsonObj.errorCode;
                result.ErrorMessge = jsonObj.errorMsg.ToString();
                return result;
            }

            result.IsSuccess = true;
            return result;
        }
    }
}
