/*
 * Generic JSON envelope. Success is a string, and ErrorCode and ErrorMsg start as "9527" and
 * "success", which remain when the JSON omits those keys.
 */
using Newtonsoft.Json;

namespace FendaTec.Entity
{
    /// <summary>
    /// 请求响应基础
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseResponse<T>
    {
        [JsonProperty("success")] public string Success { get; set; }

        [JsonProperty("data")] public T Data { get; set; }

        [JsonProperty("errorCode")]
        public string ErrorCode { get; set; } = "9527";

        [JsonProperty("errorMsg")]
        public string ErrorMsg { get; set; } = "success";
    }
}
