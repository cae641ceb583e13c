/*
 * Request to mark a SKU. AiMarkSku forwards only Uid, placing it in the URL path.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Request
{
    public class AiMarkSkuRequest
    {
        /// <summary>
        /// 主键
        /// </summary>
        [JsonProperty("uid")]
        public string Uid { get; set; }

        /// <summary>
        /// Weight and Price arrive as strings rather than numbers.
        /// </summary>
        [JsonProperty("weight")]
        public string Weight { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }
    }
}
