/*
 * Sends table-order unlock and table-transfer requests to the online backend: each serializes its
 * request to JSON, blocks on an EvderiaManager call, and reads the dynamic JSON reply's success
 * flag. Both skip the call unless the network status is "1". Unlock only logs failures, while
 * turn-table returns them in a ServiceResult.
 */
using FendaTec.Services.Restaurant.Request;
using Newtonsoft.Json;
using FendaTec.Utils;
using FendaTec.Manager;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Services.Restaurant.Response;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {

        /// <summary>
        /// 解锁订单最终状态
        /// </summary>
        public static void UnLockTablOrder(LockTablOrderRequest request)
        {
            // When offline, the unlock is dropped without a call or a log entry.
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                return;
            }

            var result = new EvderiaManager();
            // Reading Result blocks the calling thread until the remote call finishes.
            dynamic msg = JsonConvert.DeserializeObject(result.UnLockTablOrder(JsonConvert.SerializeObject(request)).Result);
            // Only a success value whose text is exactly "1" counts as success; anything else logs
            // errorMsg.
            if (msg.success.ToString() != "1")
            {
                LogHelper.Error(string.Format("UnLockTablOrder 异常： {0} ", msg.errorMsg.ToString()), "【UnLockTablOrder】", false);
            }
        }

        /// <summary>
        /// 转台
        /// </summary>
        public static ServiceResult TurnTable(UpdateRestaurantTurnTableRequest request)
        {
            ServiceResult result = new ServiceResult { IsSuccess = false };

            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                // Offline counts as success, so callers see no failure although the server was
                // never contacted.
                result.IsSuccess = true;
                return result;
            }
            var ret = new EvderiaManager();
            dynamic msg = JsonConvert.DeserializeObject(ret.TurnTable(JsonConvert.SerializeObject(request)).Result);
            if (msg.success.ToString() != "1")
            {
                LogHelper.Error(string.Format("TurnTable 异常： {0} ", msg.errorMsg.ToString()), "【SaveTabTurnTableleOrder】", false);
                result.IsSuccess = false;
                // errorCode comes from the dynamic reply and is converted to the field's type at
                // runtime.
                result.errorCode = msg.errorCode;
                result.ErrorMessge = msg.errorMsg.ToString();
                return  result;
            }
            else 
            {
                result.IsSuccess = true;
                return result;
            }

        }

    }
}
