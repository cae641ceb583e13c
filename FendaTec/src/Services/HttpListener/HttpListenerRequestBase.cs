using Newtonsoft.Json;

namespace FendaTec.Services.HttpListener
{
    /// <summary>
    /// 请求数据基类
    /// </summary>
    /// <typeparam name="T">请求主体类型</typeparam>
    public class HttpListenerRequestBase<T>
    {
        /// <summary>
        /// 请求头
        /// </summary>
        [JsonProperty("header")]
        public HttpListenerRequestHeader Header { get; set; }

        /// <summary>
        /// 请求主体
        /// </summary>
        [JsonProperty("body")]
        public T Body { get; set; }
    }
}
