/*
 * Carries two integer flags under the JSON keys isOpen and isStudy.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Request
{
    public class SaveAiConfigRequest
    {
        [JsonProperty("isOpen")]
        public int IsOpen { get; set; }

        [JsonProperty("isStudy")]
        public int IsStudy { get; set; }

    }
}
