/*
 * Flat body returned by the SKU search. AiAutoDetect compares Code with "200" and looks up SkuIds
 * against SKU uid values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FendaTec.AIService.Osai.Response
{
    public class OsaiDetectResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Null when the key is absent, which is a different case from an empty list.
        /// </summary>
        [JsonProperty("sku_ids")]
        public List<string> SkuIds { get; set; }

        [JsonProperty("time_used")]
        public int TimeUsed { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

    }
}
