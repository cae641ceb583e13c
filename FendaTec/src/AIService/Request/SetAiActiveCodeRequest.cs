/*
 * Carries an activation code plus a channel code and name, all as strings under camelCase JSON
 * keys. Init receives an activation code as a plain string and puts it into the activation URL.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Request
{
    public class SetAiActiveCodeRequest
    {
        /// <summary>
        /// 激活码
        /// </summary>
        [JsonProperty("aiActiveCode")]
        public string AiActiveCode { get; set; }
         

        /// <summary>
        /// 渠道编码
        /// </summary>
        [JsonProperty("aiChannelCode")]
        public string AiChannelCode { get; set; }

        /// <summary>
        /// 渠道名称
        /// </summary>
        [JsonProperty("aiChannelName")]
        public string AiChannelName { get; set; }
    }
}
