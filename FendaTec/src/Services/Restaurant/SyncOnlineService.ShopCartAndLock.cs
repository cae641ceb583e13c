/*
 * Forwards shopping-cart saves and table-lock requests to the online service through
 * EvderiaManager, serializing each request to JSON and blocking on the returned task. Both methods
 * read the reply as dynamic JSON, treat a success field whose text is "1" as success, and log
 * errorMsg otherwise. Neither contacts the server unless NetworkStatus is "1".
 */
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {
        /// <summary>
        /// 操作购物车
        /// </summary>
        public static bool SaveShopCar(SaveShopCartRequest request)
        {
            // Offline changes are dropped here; this method does not queue them and returns false.
            if (RuntimeContext.Instance.NetworkStatus != "1")
                return false;

            EvderiaManager manager = new EvderiaManager();
            // Result blocks the calling thread until the online reply arrives; a faulted task
            // surfaces here as an exception.
            var response = manager.SaveShopCart(JsonConvert.SerializeObject(request)).Result;
            dynamic result = JsonConvert.DeserializeObject(response);
            if (!(result.success.ToString() == "1")) LogHelper.Error(string.Format("SaveShopCar异常： {0} ", result.errorMsg.ToString()), "【SaveShopCar】");
            return result.success.ToString() == "1";
        }

        /// <summary>
        /// 锁定桌位接口
        /// </summary>
        /// <returns></returns>
        public static ServiceResult LockTablOrder(LockTablOrderRequest request)
        {
            var serviceResult = new ServiceResult { IsSuccess = false };
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                // Unlike SaveShopCar, being offline counts as a successful lock, so callers carry
                // on without any server-side lock.
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            LogHelper.Info("SyncOnlineService.LockTablOrder");

            EvderiaManager manager = new EvderiaManager();
            var response = manager.LockTablOrder(JsonConvert.SerializeObject(request)).Result;

            dynamic result = JsonConvert.DeserializeObject(response);
            if (!(result.success.ToString() == "1"))
            {
                LogHelper.Error(string.Format("LockTablOrder异常： {0} ", result.errorMsg.ToString()), "【LockTablOrder】");
                serviceResult.IsSuccess = false;
                // The server's errorCode and errorMsg are passed back so the caller can report or
                // act on the rejection.
                serviceResult.errorCode = result.errorCode;
                serviceResult.ErrorMessge = result.errorMsg.ToString();
                return serviceResult;
            }
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
