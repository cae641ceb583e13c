/*
 * Generic JSON envelope: Newtonsoft maps success, errorCode and errorMsg onto status properties
 * and data onto a payload of whatever type T the caller picks.
 */
using Newtonsoft.Json;


namespace FendaTec.AIService.Response
{
    public class BaseResponse<T>
    {
        /// <summary>
        /// 标识 0:fail 1:success
        /// </summary>
        [JsonProperty("success")]
        public int Success { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        [JsonProperty("errorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [JsonProperty("errorMsg")]
        public string ErrorMsg { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
