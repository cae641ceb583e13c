using Newtonsoft.Json;

namespace FendaTec.Services.HttpListener
{
    /// <summary>
    /// 数据接口请求头
    /// </summary>
    public class HttpListenerRequestHeader
    {
        /// <summary>
        /// 服务名称
        /// </summary>
        [JsonProperty("serviceName")]
        public string ServiceName { get; set; }
    }
}
