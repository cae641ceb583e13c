/*
 * Flat body returned by the SKU update call. AiMarkSku looks only at Code being "200" and ignores
 * the other fields.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Osai.Response
{
    public class OsaiMarkResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("result")]
        public int Result { get; set; }

        [JsonProperty("time_used")]
        public int TimeUsed { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

    }
}
