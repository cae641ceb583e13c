/*
 * Request body for SetLine, carrying the chosen line id; 0 selects automatic mode.
 */
using Newtonsoft.Json;

namespace FendaTec.Common
{
    public class SetLineRequest
    {
        [JsonProperty("selectedLine")]
        public int SelectedLine { get; set; }
    }
}
