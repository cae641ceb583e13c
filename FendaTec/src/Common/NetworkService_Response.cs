/*
 * JSON shapes for line status sent to the front end, with camelCase names set through
 * JsonProperty. The flags and status fields are strings holding "0" or "1", not numbers or
 * booleans.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FendaTec.Common
{
    public class GetLineStatusResponse
    {
        public GetLineStatusResponse()
        {
            // Responses that never set IsAutoCheck, such as those from GetAllLineStatus and
            // SetLine, therefore serialize it as "0".
            IsAutoCheck = "0";  //设置为固定线路时
        }

        /// <summary>
        /// 当前连接线路号
        /// </summary>
        [JsonProperty("currentLineNumber")]
        public string CurrentLineNumber { get; set; }
        /// <summary>
        /// 手动选定线路还是自动
        /// 0为自动，1为手动.原则上来说0：需要sch的系统自己去识别线路状态。如果isAutoCheck为1：当前线路号是几即检测几。如果ping失败，则重新获取线路
        /// </summary>
        [JsonProperty("currentLineType")]
        public string CurrentLineType { get; set; }

        /// <summary>
        /// 手动选定线路还是自动
        /// 0为自动，1为手动.是有手工设置线路时才有此设置,便于定时任务检查定制过程不会跟handler加载线路冲突[手动模式前端传参数不传isAutoCheck。自动模式设置为2，[保证定时任务/加载HANDLER时可覆盖手动默认配置]]
        /// </summary>
        [JsonProperty("isAutoCheck")]
        public string IsAutoCheck { get; set; }

        [JsonProperty("lineStatus")]
        public List<LineStatusModel> LineStatus { get; set; }
    }

    /// <summary>
    /// One entry per line: LineId is the key of RuntimeContext.Instance.map, and Name is a label
    /// built from that id. Updatetime holds the probe time as a number in text, produced by
    /// DateUtils.ConvertDataTimeToLong.
    /// </summary>
    public class LineStatusModel
    {
        [JsonProperty("lineId")]
        public int LineId { get; set; }



        [JsonProperty("host")]
        public string Host { get; set; }


        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 0：线路不可用 1：线路可用
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("updatetime")]
        public string Updatetime { get; set; }
    }
}
