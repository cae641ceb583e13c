/*
 * Newtonsoft.Json request shapes for the AI services. Within ChuangzhilianService, AiMarkSku logs
 * the whole AiMarkSkuRequest but sends only its SpuCode.
 */
using Newtonsoft.Json;

namespace FendaTec.Services.AI.Request
{
    /// <summary>
    /// AI自动配置
    /// </summary>
    public class AiAutoDetectRequest
    {
        [JsonProperty("weight")]
        public int Weight { get; set; }
    }

    public class SetAiConfigRequest
    {
        [JsonProperty("aitriggermode")]
        public string AiTriggerMode { get; set; }
    }


    public class AiMarkSkuRequest
    {
        [JsonProperty("uid")]
        public string Uid { get; set; }
        /// <summary>
        /// Weight, price and the hit flag are strings here, while AiAutoDetectRequest carries
        /// Weight as an int.
        /// </summary>
        [JsonProperty("weight")]
        public string Weight { get; set; }
        [JsonProperty("price")]
        public string Price { get; set; }
        [JsonProperty("spuCode")]
        public string SpuCode { get; set; }
        [JsonProperty("ishit")]
        public string Ishit { get; set; }
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }
        [JsonProperty("commodityname")]
        public string Commodityname { get; set; }
    }
}
