/*
 * Saves a restaurant bill either locally or to the platform, depending on the runtime network
 * status. When the status is not "1", it writes or refreshes an offline record keyed by ticket
 * code, marked unsynced, holding only shop, branch, ticket and table details and no bill content,
 * then reports success at once. Otherwise it stamps the order number onto each payment detail and
 * sends a Base64 JSON copy of the bill flagged as main POS through EvderiaManager. The response's
 * success, errorCode, errorMsg and data fields are copied into the returned ServiceResult.
 */
using Newtonsoft.Json;

using System;

using FendaTec.Dao.Restaurant;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Utils;
using FendaTec.Common;

namespace FendaTec.Services.Restaurant
{
    public partial class SyncOnlineService
    {

        /// <summary>
        /// 保存餐饮订单至平台
        /// </summary>
        /// <param name="billInfo">订单主体信息</param>
        /// <param name="base64BillInfo">订单主体信息(JSON),如果传入,则不再多次序列化</param>
        /// <returns></returns>
        public static ServiceResult SaveTableOrder(BillEntity billInfo, string base64BillInfo = null)
        {
            // Starts as a failure so only the paths below set success.
            ServiceResult serviceResult = new ServiceResult() { IsSuccess = false };

            //断网走离线保存流程
            if (RuntimeContext.Instance.NetworkStatus != "1")
            {
                LogHelper.AddTableLog("SaveTableOrder", "离线保存订单");

                var loginMgr = LoginUserManager.Instance;
                var curUserEntity = loginMgr.UserEntity;
                var offlineTableOrderManager = new OfflineTableOrderManager();

                // An existing record for the same ticket code is reused, so repeated offline saves
                // update one row instead of adding another.
                var offlineTableOrderInfo = offlineTableOrderManager.GetOfflineTableOrderInfo(billInfo.ticketcode);
                if (offlineTableOrderInfo == null)
                {
                    offlineTableOrderInfo = new OfflineTableOrderEntity
                    {
                        shopcode = curUserEntity.shopcode,
                        branchcode = curUserEntity.branchcode,
                        ticketcode = billInfo.ticketcode,
                        tableno = billInfo.tableno,
                        createtime = DateTime.Now,
                        updatetime = DateTime.Now,
                        issync = "0"
                    };
                }
                // Reset even on reused records, so a previously synced ticket becomes pending
                // again.
                offlineTableOrderInfo.updatetime = DateTime.Now;
                offlineTableOrderInfo.issync = "0";
                offlineTableOrderManager.SaveOrUpdateEntity(offlineTableOrderInfo);

                serviceResult.IsSuccess = true; //断网保存状态为成功
                // No server data exists offline, so Data carries the current time in milliseconds
                // instead.
                serviceResult.Data = StringHelper.ToTimestampMilliseconds(DateTime.Now);
                return serviceResult;    //断网离线保存流程结束
            }

            if (billInfo.paydetails != null && billInfo.paydetails.Count > 0)
            {
                //修复桌号修改弹框订单号为空
                billInfo.paydetails.ForEach(v =>
                {
                    // Payment lines inherit the bill's order number before it is serialized.
                    v.orderno = billInfo.orderno;
                });
            }

            //克隆主体信息
            dynamic _clone = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(billInfo));
            // The flag is set on the clone, leaving billInfo itself unchanged.
            _clone.ismainpos = "1";

            LogHelper.AddTableLog("SaveTableOrder.api", JsonConvert.SerializeObject(_clone));

            // A caller-supplied encoding is kept only when tableno is non-empty; with tableno ""
            // it is rebuilt from the clone.
            if (base64BillInfo == null || string.IsNullOrEmpty(billInfo.tableno))
            {
                base64BillInfo = RestaurantUtils.StringToBase64(JsonConvert.SerializeObject(_clone));
            }

            //base64编码
            var requestObj = new SaveTableOrderApiRequest
            {
                billInfo = base64BillInfo,
                ismainpos = "1"
            };

            // Blocks on the async call's Result until the response arrives.
            dynamic result = JsonConvert.DeserializeObject(new EvderiaManager().SaveTableOrderApi(JsonConvert.SerializeObject(requestObj)).Result);
            // Success is compared as text, so both 1 and "1" count.
            if (!("1".Equals(result.success.ToString())))
            {
                LogHelper.Error(string.Format("SaveTableOrder.api异常： {0} ", result.errorMsg.ToString()), "【SaveTableOrder】", false);
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = result.errorMsg.ToString();
                serviceResult.errorCode = result.errorCode.ToString();
                return serviceResult;
            }

            // errorCode is copied on success as well.
            serviceResult.errorCode = result.errorCode.ToString();
            serviceResult.Data = result.data;
            serviceResult.IsSuccess = true;
            return serviceResult;
        }
    }
}
