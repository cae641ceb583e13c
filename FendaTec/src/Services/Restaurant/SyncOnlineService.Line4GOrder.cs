/*
 * Handles a pushed notice of an order placed over the 4G network, acting only on the main POS. It
 * reads the main-POS order id and ticket code from the message extras and fetches that order's
 * detail from the online service. It saves the detail locally as a 4G table order, and only after
 * that save succeeds does it mark the order as sent online. Failures from either remote call are
 * logged rather than thrown.
 */
using System;
using FendaTec.Common;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Manager;
using FendaTec.Services.Restaurant.Request;
using FendaTec.Services.Restaurant.Response;
using static FendaTec.Bizlogic.WebSocketHost;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 餐厅模式同步网络等订单信息
    /// </summary>
    public partial class SyncOnlineService
    {

        /// <summary>
        /// 获取4G网络下单
        /// </summary>
        /// <param name="msg"></param>
        public static void GetLine4GOrderInfo(string msg)
        {
            //是否主pos机
            if (!RuntimeContext.Instance.IsMainPos)
                return;

            // messageextras is itself a JSON string, so its fields are read by deserializing it
            // again.
            var extdata = JsonConvert.DeserializeObject<MessageEntity>(msg).messageextras;
            string MainPosOrderid = JsonConvert.DeserializeObject<dynamic>(extdata).mainposorderid;
            string ticketcode = JsonConvert.DeserializeObject<dynamic>(extdata).ticketcode;
            string tableno = JsonConvert.DeserializeObject<dynamic>(extdata).tableno;

            LogHelper.Info("同步线上4G网络下单数据");
            // .Result blocks this thread until the remote call finishes; the reply is an envelope
            // whose success field is "1" on success.
            dynamic json = JsonConvert.DeserializeObject(new EvderiaManager().GetSendMainPosOrderDetail(MainPosOrderid, ticketcode).Result);
            // Comparing success as a string accepts both a numeric 1 and a string "1".
            if ("1".Equals(json.success.ToString()))
            {
                LogHelper.AddTableLog("GetSendMainPosOrderDetail", json.data.ToString());
                GetSendMainPosOrderDetailResponse response = JsonConvert.DeserializeObject<GetSendMainPosOrderDetailResponse>(json.data.ToString());
                //线上同步回来的点菜数据，将线上数据同步到同步到本地
                SaveTableOrderRequest saveTableOrderRequest = new SaveTableOrderRequest
                {
                    ticketcode = response.ticketcode,
                    tableno = response.tableno,
                    billInfo = response.billInfo,
                    is4GOrder = "1"
                };

                SaveTableOrderService saveTableOrderService = new SaveTableOrderService();
                // The service takes its request as a JSON string, so the request object is
                // serialized first.
                var result = saveTableOrderService.Fun(JsonConvert.SerializeObject(saveTableOrderRequest));
                //将线上数据同步到同步到本地成功后，更新线上4G下单状态
                if (result.IsSuccess)
                {
                    // If the local save fails, this step is skipped and the online order keeps its
                    // unsent status.
                    json = JsonConvert.DeserializeObject(new EvderiaManager().UpdatePosSendStatus(response.mainposorderid, response.ticketcode).Result);
                    if (!"1".Equals(json.success.ToString()))
                        LogHelper.Error(string.Format("UpdatePosSendStatus异常： {0} ", json.errorMsg.ToString()), "【UpdatePosSendStatus】");
                }
            }
            else
                LogHelper.Error(string.Format("GetLine4GOrderInfo异常： {0} ", json.errorMsg.ToString()), "【GetLine4GOrderInfo】");
        }
        
    }
}
