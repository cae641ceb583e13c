/*
 * Newtonsoft.Json models for the local recognition service's HTTP bodies. Every response inherits
 * CzlBaseResponse, so ChuangzhilianService can test ErrorCode against 0 before it reads any other
 * field. Corner points travel as CameraAreaPoint lists both when the crop is read and when it is
 * written.
 */
using System.Collections.Generic;

namespace FendaTec.Services.AI.Chuangzhilian
{
    public class CzlBaseResponse
    {
        /// <summary>
        /// ChuangzhilianService treats 0 as success and casts any other value to CzLErrorCodeEnmu
        /// to build its message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errorCode")]
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// 注册返回
    /// </summary>
    public class RegisterInfoResponse : CzlBaseResponse
    {
        [Newtonsoft.Json.JsonProperty("deviceId")]
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// 获取摄像头设置区域
    /// </summary>
    public class CameraAreaResponse : CzlBaseResponse
    {
        /// <summary>
        /// GetCameraAreaInfo reads this list by index: 0 left-top, 1 right-top, 2 right-bottom, 3
        /// left-bottom.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("points")]
        public List<CameraAreaPoint> Points { get; set; }
    }
    /// <summary>
    /// 设置摄像头区域位置
    /// </summary>
    public class SetCameraAreaRequest
    {
        [Newtonsoft.Json.JsonProperty("points")]
        public List<CameraAreaPoint> Points { get; set; }
        /// <summary>
        /// Defaults to true, so the body carries "pixelNumber": true, matching the pixel=true read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pixelNumber")]
        public bool PixelNumber { get; set; } = true;
    }
    public class CameraAreaPoint
    {
        [Newtonsoft.Json.JsonProperty("x")]
        public float X { get; set; }
        [Newtonsoft.Json.JsonProperty("y")]
        public float Y { get; set; }
    }

    /// <summary>
    /// 自动识别返回
    /// </summary>
    public class AiAutoDetectResponse : CzlBaseResponse
    {
        [Newtonsoft.Json.JsonProperty("products")]
        public List<string> Products { get; set; }
        [Newtonsoft.Json.JsonProperty("hasPrediction")]
        public bool HasPrediction { get; set; }
    }
}
