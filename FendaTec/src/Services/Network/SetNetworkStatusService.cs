/*
 * Sets the shared network status from a request and opens the WebSocket host on "1" or closes it
 * on "-1"; other values are only stored. Unlike the event handler, it does not check IsMainPos.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;

namespace FendaTec.Services.Network
{
    /// <summary>
    /// 设置网络状态
    /// </summary>
    [ServiceMapper(Mapper = "setNetworkStatus")]
    public class SetNetworkStatusService
    {
        [ServiceMethodExecuter]
        public ServiceResult Func(object obj)
        {
            var request = JsonConvert.DeserializeObject<SetNetworkStatusRequest>(obj.ToString());

            RuntimeContext.Instance.NetworkStatus = request.NetworkStatus;

            //如果设置为断开，关闭websocket通讯
            if (RuntimeContext.Instance.NetworkStatus == "-1")
            {
                WebSocketHost.Instance.Close();
            }
            //如果设置为正常
            if (RuntimeContext.Instance.NetworkStatus == "1")
            {
                WebSocketHost.Instance.Open();
            }

            // The reply echoes the stored status under Key, for example { Key = "1" }.
            return new ServiceResult { Data = new { Key = RuntimeContext.Instance.NetworkStatus }, IsSuccess = true };
        }
    }

    public class SetNetworkStatusRequest
    {
        [JsonProperty("networkStatus")]
        public string NetworkStatus { get; set; }
    }
}
