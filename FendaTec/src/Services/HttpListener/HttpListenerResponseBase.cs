/*
 * JSON response envelope with the keys success, data, errorCode and errorMsg. Success is a string,
 * and ErrorCode and ErrorMsg start with fixed defaults until a caller overwrites them.
 */
using Newtonsoft.Json;

namespace FendaTec.Services.HttpListener
{
    public class HttpListenerResponseBase
    {
        
        /// <summary>
        /// 返回是否成功
        /// </summary>
        [JsonProperty("success")]
        public string Success { get; set; }

        
        /// <summary>
        /// 返回数据
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }
        
        /// <summary>
        /// 返回状态代码
        /// </summary>
        [JsonProperty("errorCode")]
        public string ErrorCode { get; set; } = "9527";

        /// <summary>
        /// 返回消息
        /// </summary>
        [JsonProperty("errorMsg")]
        public string ErrorMsg { get; set; } = "success";
    }
}
