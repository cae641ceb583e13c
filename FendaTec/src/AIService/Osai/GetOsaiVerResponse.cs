/*
 * Maps the payload of the version query that Init reads inside OsaiBaseResponse. Init treats Zt
 * equal to 2 as already activated and runs activation for any other value, including a missing
 * payload.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Osai
{
    public class GetOsaiVerResponse
    {
        [JsonProperty("ver")]
        public string Ver { get; set; }

        [JsonProperty("model_version")]
        public string ModelVersion { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("model_name")]
        public string ModelName { get; set; }

        [JsonProperty("yxq")]
        public string Yxq { get; set; }

        /// <summary>
        /// 1，表示未激活；2，表示已激活
        /// </summary>
        [JsonProperty("zt")]
        public int Zt { get; set; }

        /// <summary>
        /// Init checks the envelope's code, not this one.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
