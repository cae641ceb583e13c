/*
 * Uploads pause-time records to the online service through EvderiaManager, either one request at a
 * time or as a batch, and turns the JSON reply into a ServiceResult. Both methods follow the same
 * path: skip the call while offline, serialize the request, wait for the reply, then read its
 * success, errorCode and errorMsg fields.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using static FendaTec.Manager.EvderiaManager;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {
        /// <summary>
        /// 停台
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static ServiceResult PausesTime(PausesTimeRequest request)
        {
            // The result starts as a failure and becomes a success only on the offline shortcut or
            // a reply whose success field is "1".
            ServiceResult serviceResult = new ServiceResult {IsSuccess = false };
            // Any NetworkStatus other than "1" returns success without contacting the server, so
            // the caller sees no error while offline.
            if (RuntimeContext.Instance.NetworkStatus != "1") { serviceResult.IsSuccess = true; return serviceResult; }

            // Reading .Result blocks this thread until the server call finishes.
            string jsonStr = new EvderiaManager().PausesTime(JsonConvert.SerializeObject(request)).Result;
            dynamic data = JsonConvert.DeserializeObject(jsonStr);
            // The check compares text, so a success value of 1 or "1" passes, while true (text
            // "True") or 0 counts as failure.
            if (!"1".Equals(data.success.ToString()))
            {
                // The server's message is logged before being copied into the result.
                LogHelper.Error($"PausesTime 异常： {data.errorMsg.ToString()} ", "【PausesTime】");

                serviceResult.IsSuccess = false;
                serviceResult.errorCode = data.errorCode;
                serviceResult.ErrorMessge = data.errorMsg.ToString();
                return serviceResult;
            }
            // Reached only when the reply reported success "1".
            serviceResult.IsSuccess = true;
          
            return serviceResult;
        }

        /// <summary>
        /// 批量上传停台
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static ServiceResult BatchPausesTime(BatchPausesTimeRequest request)
        {
            ServiceResult serviceResult = new ServiceResult { IsSuccess = false };
            if (RuntimeContext.Instance.NetworkStatus != "1") { serviceResult.IsSuccess = true; return serviceResult; }

            // The whole batch goes out as one JSON body and gets one reply, so a failure is
            // reported for the batch as a whole.
            string jsonStr = new EvderiaManager().BatchPausesTime(JsonConvert.SerializeObject(request)).Result;
            dynamic data = JsonConvert.DeserializeObject(jsonStr);
            if (!"1".Equals(data.success.ToString()))
            {
                LogHelper.Error($"BatchPausesTime 异常： {data.errorMsg.ToString()} ", "【BatchPausesTime】");

                serviceResult.IsSuccess = false;
                serviceResult.errorCode = data.errorCode;
                serviceResult.ErrorMessge = data.errorMsg.ToString();
                return serviceResult;
            }
            // Same success rule as the single upload.
            serviceResult.IsSuccess = true;

            return serviceResult;
        }
    }
}
