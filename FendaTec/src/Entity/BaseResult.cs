/*
 * Defines plain result and response types for JSON exchanges. BaseResult carries a success flag,
 * message, code and string result, and CommonHttpResponse is a BaseResult with nothing added. The
 * activation, expiry and duty-change classes map service fields through JsonProperty names or
 * matching property names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FendaTec.Entity
{
    /// <summary>
    /// The DefaultValue attributes do not set any value; the initializers do. Json.NET compares
    /// against the attribute only under DefaultValueHandling settings, and there it treats "" as
    /// the message default, so the initial "success" does not count as a default.
    /// </summary>
    public class BaseResult : IActionResult
    {
        /// <summary>
        /// 执行结果是否成功
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 错误消息
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ErrorMessge { get; set; } = "success";
        /// <summary>
        /// 错误编码
        /// </summary>
        [System.ComponentModel.DefaultValue("9527")]
        public string errorCode { get; set; } = "9527";

        /// <summary>
        /// 返回对象
        /// </summary>
        public string Result { get; set; } = String.Empty;

    }

    public class ActivationCodeResponse
    {
        /// <summary>
        /// Every string property here starts as "", so keys missing from the JSON come out empty
        /// rather than null; Channelconfig defaults to 0.
        /// </summary>
        [JsonProperty("channelconfig")]
        public int Channelconfig { get;  set; }
        [JsonProperty("equipmentid")]
        public string EquipmentId { get;  set; } = "";
        [JsonProperty("aiactivationcode")]
        public string AiActivationCode { get;  set; } = "";
        [JsonProperty("aichannelname")]
        public string AiChannelName { get;  set; } = "";
        [JsonProperty("aichannelcode")]
        public string AiChannelCode { get;  set; } = "";
        [JsonProperty("servercode")]
        public string ServerCode { get;  set; } = "";
        [JsonProperty("servertel")]
        public string ServerTel { get;  set; } = "";
        [JsonProperty("servername")]
        public string ServerName { get;  set; } = "";
        [JsonProperty("tenant")]
        public string Tenant { get;  set; } = "";
        [JsonProperty("poscode")]
        public string posCode { get; set; } = "";
    }

    /// <summary>
    /// This class has no initializers, so missing string keys stay null and missing int keys stay
    /// 0.
    /// </summary>
    public class ActivationResponse
    {
        [JsonProperty("isOpen")]
        public string IsOpen { get; set; }
        [JsonProperty("serverCode")]
        public string ServerCode { get; set; }
        [JsonProperty("serverTel")]
        public string ServerTel { get; set; }
        [JsonProperty("serverName")]
        public string ServerName { get; set; }
        [JsonProperty("isActiveCode")]
        public int IsActiveCode { get; set; }
        [JsonProperty("channelconfig")]
        public int Channelconfig { get; set; }
        [JsonProperty("aichannelcode")]
        public string AiChannelCode { get; set; }
    }

    public class ApplicationexpirestimeEntity
    {
        /// <summary>
        /// Data stays null until it is assigned or filled from JSON.
        /// </summary>
        public List<SubApplicationexpirestimeEntity> Data { get; set; }
    }

    public class SubApplicationexpirestimeEntity
    {
        public string applicationcode { get; set; }

        public string expirestime { get; set; }

        public string status { get; set; }
    }

    public class ChangedutyDataEntity
    {
        /// <summary>
        /// The list properties stay null until the JSON supplies them.
        /// </summary>
        public List<FendaTec.Models.countdetail> countdetail { get; set; }

        public List<FendaTec.Models.PaydetailCountNew> paydetail { get; set; }
        public List<FendaTec.Models.commoditySelectFileds> skulist { get; set; }
        public string currentdate { get; set; }

    }

    public class CommonHttpResponse : BaseResult{
    }
}
