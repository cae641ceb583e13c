/*
 * Holds a camera area read from or written as JSON: four corner points, each an integer X and Y,
 * plus an overall width and height, with Newtonsoft.Json mapping each camelCase key such as
 * "leftTopX" to its property.
 */
using Newtonsoft.Json;


using FendaTec.AIService;
using FendaTec.Dao;
using FendaTec.Dao.ConfigDbContexts;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.AIService.Response
{
    /// <summary>
    /// Each corner keeps its own X and Y, so the four points can describe any quadrilateral, not
    /// only an axis-aligned rectangle. Nothing here checks the corners' order or that they fall
    /// within TotalWidth and TotalHeight. A key missing from the JSON leaves its int at 0, so a
    /// missing corner reads as the point (0, 0).
    /// </summary>
    public class GetCameraAreaResponse
    {
        /// <summary>
        /// 左上角X
        /// </summary>
        [JsonProperty("leftTopX")]
        public int LeftTopX { get; set; }

        /// <summary>
        /// 左上角Y
        /// </summary>
        [JsonProperty("leftTopY")]
        public int LeftTopY { get; set; }

        /// <summary>
        /// 右上角X
        /// </summary>
        [JsonProperty("rightTopX")]
        public int RightTopX { get; set; }

        /// <summary>
        /// 右上角Y
        /// </summary>
        [JsonProperty("rightTopY")]
        public int RightTopY { get; set; }

        /// <summary>
        /// 右下角X
        /// </summary>
        [JsonProperty("rightBottomX")]
        public int RightBottomX { get; set; }

        /// <summary>
        /// 右下角Y
        /// </summary>
        [JsonProperty("rightBottomY")]
        public int RightBottomY { get; set; }

        /// <summary>
        /// 左下角X
        /// </summary>
        [JsonProperty("leftBottomX")]
        public int LeftBottomX { get; set; }

        /// <summary>
        /// 左下角Y
        /// </summary>
        [JsonProperty("leftBottomY")]
        public int LeftBottomY { get; set; }
        /// <summary>
        /// 底盘宽
        /// </summary>
        [JsonProperty("totalWidth")]
        public int TotalWidth { get; set; }
        /// <summary>
        /// 底盘高
        /// </summary>
        [JsonProperty("totalHeight")]
        public int TotalHeight { get; set; }
    }
}
