/*
 * Two static methods send a POS table-shift link record to an online service, one to save it and
 * one to update it by id. Each serializes the request to JSON, calls the matching EvderiaManager
 * method, blocks on its task, and reads the reply as dynamic JSON. If RuntimeContext's
 * NetworkStatus is not "1", the call is skipped and success is reported. A reply whose success
 * field is not "1" is logged and becomes a failed ServiceResult carrying the reply's error code
 * and message.
 */
using System;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Response;
using FendaTec.Utils;
using FendaTec.Services.Restaurant.Request;
using System.Windows.Forms;
using FendaTec.Services.Common;
using Newtonsoft.Json;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {
        /// <summary>
        /// 保存POS桌位班次关联表
        /// </summary>
        public static ServiceResult SavePosAdvanceTable(AdvanceTableRequest request)
        {
            ServiceResult serviceResult = new ServiceResult() { IsSuccess = false };
            // When offline, this returns success with no Data, so IsSuccess alone does not show
            // whether the record reached the server.
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            EvderiaManager evderiaManager = new EvderiaManager();
            // Reading Result blocks the calling thread until the request task finishes.
            var resultStr = evderiaManager.SavePosAdvanceTable(JsonConvert.SerializeObject(request)).Result;
            dynamic tempResult = JsonConvert.DeserializeObject(resultStr);
            // The field is compared through ToString, so a numeric 1 and the string "1" both count
            // as success.
            if (!"1".Equals(tempResult.success.ToString()))
            {
                LogHelper.Error(string.Format("SavePosAdvanceTable 异常： {0} ", tempResult.errorMsg.ToString()), "【SavePosAdvanceTable】");
                serviceResult.IsSuccess = false;
                // The dynamic errorCode token is converted to the field's type at runtime.
                serviceResult.errorCode = tempResult.errorCode;
                serviceResult.ErrorMessge = tempResult.errorMsg.ToString();
                return serviceResult;
            }
            // Data gets the reply's data member as a Json.NET token, not a typed object.
            serviceResult.Data = tempResult.data;
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
        /// <summary>
        /// 修改POS桌位班次关联表
        /// </summary>
        public static ServiceResult UpdatePosAdvanceTableById(AdvanceTableRequest request)
        {
            ServiceResult serviceResult = new ServiceResult() { IsSuccess = false };
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            EvderiaManager evderiaManager = new EvderiaManager();
            var resultStr = evderiaManager.UpdatePosAdvanceTableById(JsonConvert.SerializeObject(request)).Result;
            dynamic tempResult = JsonConvert.DeserializeObject(resultStr);
            if (!"1".Equals(tempResult.success.ToString()))
            {
                LogHelper.Error(string.Format("UpdatePosAdvanceTableById 异常： {0} ", tempResult.errorMsg.ToString()), "【UpdatePosAdvanceTableById】");
                serviceResult.IsSuccess = false;
                serviceResult.errorCode = tempResult.errorCode;
                serviceResult.ErrorMessge = tempResult.errorMsg.ToString();
                return serviceResult;
            }
            // Unlike the save path, a successful update passes no reply data back.
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
