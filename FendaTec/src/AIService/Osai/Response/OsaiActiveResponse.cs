/*
 * Maps a JSON object that carries a single token string.
 */
using Newtonsoft.Json;

namespace FendaTec.AIService.Osai.Response
{
    public class OsaiActiveResponse
    {
        [JsonProperty("token")]
        public string Token { set; get; }
    }
}
