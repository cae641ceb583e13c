/*
 * Holds the generic envelope for server replies, along with the area payload. Code is a string, so
 * success checks compare it with "200" rather than with a number.
 */
using Newtonsoft.Json;
using FendaTec.AIService.Response;

namespace FendaTec.AIService.Osai.Response
{
    /// <summary>
    /// Data is typed per call: OsaiAreaResponse for area calls, GetOsaiVerResponse for version,
    /// object for activation.
    /// </summary>
    public class OsaiBaseResponse<T>
    {
        [JsonProperty("code")]
        public string Code { set; get; }

        [JsonProperty("msg")]
        public string Msg { set; get; }

        /// <summary>
        /// When typed as object, Newtonsoft leaves a JSON object as a JToken, so ToString gives its
        /// JSON text.
        /// </summary>
        [JsonProperty("data")]
        public T Data { set; get; }

    }

    /// <summary>
    /// Describes a rectangle as a top-left corner plus width and height, with JSON keys r, x, y, w
    /// and h. SetCameraArea sends the same keys.
    /// </summary>
    public class OsaiAreaResponse
    {
        /// <summary>
        /// 旋转角度
        /// </summary>
        [JsonProperty("r")]
        public int Revolve { set; get; }

        /// <summary>
        /// 作用区域左上角X坐标
        /// </summary>
        [JsonProperty("x")]
        public int LeftTopX { set; get; }

        /// <summary>
        /// 作用区域左上角Y坐标
        /// </summary>
        [JsonProperty("y")]
        public int LeftTopY { set; get; }

        /// <summary>
        /// 作用区域宽度
        /// </summary>
        [JsonProperty("w")]
        public int TotalWidth { set; get; }

        /// <summary>
        /// 作用区域高度
        /// </summary>
        [JsonProperty("h")]
        public int TotalHeight { set; get; }
    }

}
