using Newtonsoft.Json;


namespace FendaTec.AIService.Response
{
    /// <summary>
    /// JSON keys here are camelCase except channelconfig. IsOpen and IsStudy are strings, while
    /// IsActiveCode and Channelconfig are int. An absent int field reads as 0, which for
    /// IsActiveCode means not activated. A JSON null in an int field makes deserialization fail.
    /// </summary>
    public class ActivationResponse
    {
        /// <summary>
        /// AI配置信息(
        /// 不为空时为以下(1:关闭称重;2:学习弹窗风格,字符;3:关闭屏保机制)
        /// （1、什么都没开放；2、只开置疑弹窗；3、只开关闭称重；4、只开双屏识别；5、开放前面4个功能；）
        /// </summary>
        [JsonProperty("isOpen")]
        public string IsOpen { get; set; }

        /// <summary>
        /// 学习功能(1:学习,0：不学习）
        /// </summary>
        [JsonProperty("isStudy")]
        public string IsStudy { get; set; }

        /// <summary>
        /// 门店渠道商编码
        /// </summary>
        [JsonProperty("serverCode")]
        public string ServerCode { get; set; }

        /// <summary>
        /// 门店渠道商联系电话
        /// </summary>
        [JsonProperty("serverTel")]
        public string ServerTel { get; set; }

        /// <summary>
        /// 门店渠道商联系人名称
        /// </summary>
        [JsonProperty("serverName")]
        public string ServerName { get; set; }

        /// <summary>
        /// 激活码状态 1：已激活 0: 未激活
        /// </summary>
        [JsonProperty("isActiveCode")]
        public int IsActiveCode { get; set; }

        /// <summary>
        /// AI配置信息(
        /// 不为空时为以下(1:关闭称重;2:学习弹窗风格,字符;3:关闭屏保机制)
        /// （1、什么都没开放；2、只开置疑弹窗；3、只开关闭称重；4、只开双屏识别；5、开放前面4个功能；）
        /// </summary>
        [JsonProperty("channelconfig")]
        public int Channelconfig { get; set; }

        /// <summary>
        /// AI渠道编码
        /// </summary>
        [JsonProperty("aiChannelCode")]
        public string AiChannelCode { get; set; }
    }

}
