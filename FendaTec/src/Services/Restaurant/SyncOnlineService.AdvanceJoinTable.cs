/*
 * Forwards a join-table request, or its cancellation, to a remote service as JSON, but only when
 * the runtime's NetworkStatus is "1"; otherwise both methods report success without sending
 * anything. Each method blocks until the reply arrives and parses it without a fixed type. Any
 * success value other than "1" counts as failure: the errorMsg is logged, and errorCode and
 * errorMsg are copied into the ServiceResult. Only the save path returns the reply's data.
 */
using System;
using FendaTec.Services.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using FendaTec.Manager;
using FendaTec.Entity;

using Newtonsoft.Json;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {
        #region 合并主单请求

        /// <summary>
        /// 合并主单请求
        /// </summary>
        public static ServiceResult SavePosAdvanceJoinTable(AdvanceJoinTableRequest request)
        {
            ServiceResult result = new ServiceResult { IsSuccess = false };
            // Any other status skips the remote call and still reports success, so callers cannot
            // tell that nothing was sent.
            if (FendaTec.Common.RuntimeContext.Instance.NetworkStatus != "1")
            {
                result.IsSuccess = true;
                return result;
            }
            var manager = new EvderiaManager();
            // Reading Result blocks the calling thread until the remote call completes.
            var content = manager.SavePosAdvanceJoinTable(JsonConvert.SerializeObject(request)).Result;
            dynamic dynSubBill = JsonConvert.DeserializeObject(content);
            // Success is compared as text, so a reply carrying either the string "1" or the number
            // 1 passes.
            if (!"1".Equals(dynSubBill.success.ToString()))
            {
                LogHelper.Error(string.Format("SavePosAdvanceJoinTable异常： {0} ", dynSubBill.errorMsg.ToString()), "【SavePosAdvanceJoinTable】", false);
                result.IsSuccess = false;
                result.errorCode = dynSubBill.errorCode;
                result.ErrorMessge = dynSubBill.errorMsg.ToString();
                return result;
            }
            // The data member is returned as it came from the parsed JSON, not converted to a
            // typed object.
            result.Data = dynSubBill.data;
            result.IsSuccess = true;
            return result;
        }

        #endregion

        #region 取消合并主单

        public static ServiceResult UpdatePosAdvanceJoinTableCancel(CancelJoinTableRequest request)
        {
            ServiceResult result = new ServiceResult { IsSuccess = false };
            if (FendaTec.Common.RuntimeContext.Instance.NetworkStatus != "1")
            {
                result.IsSuccess = true;
                return result;
            }

            var manager = new EvderiaManager();
            var content = manager.UpdatePosAdvanceJoinTableCancel(JsonConvert.SerializeObject(request)).Result;
            dynamic dynSubBill = JsonConvert.DeserializeObject(content);
            if (!"1".Equals(dynSubBill.success.ToString()))//失败
            {
                LogHelper.Error(string.Format("UpdatePosAdvanceJoinTableCancel异常： {0} ", dynSubBill.errorMsg.ToString()), "【UpdatePosAdvanceJoinTableCancel】", false);
                result.IsSuccess = false;
                result.errorCode = dynSubBill.errorCode;
                result.ErrorMessge = dynSubBill.errorMsg.ToString();
                return result;
            }
            // Nothing from the reply is kept here; callers only learn whether the cancellation
            // succeeded.
            result.IsSuccess = true;
            return result;
        }
        #endregion
    }
}
