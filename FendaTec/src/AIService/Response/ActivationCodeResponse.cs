using Newtonsoft.Json;


namespace FendaTec.AIService.Response
{
    /// <summary>
    /// 一个产品激活码没有有效期限字段，是一次性的
    /// aiActivationCode(产品激活码，采用校验码算法生成)，ai拿到这个激活码后，用设备中的机器码进行校验，如果校验无误，那么激活成功，调用识别算法，激活码失效
    /// </summary>
    public class ActivationCodeResponse
    {
        /// <summary>
        /// 设备编码
        /// </summary>
        [JsonProperty("equipmentid")]
        public string EquipmentId { get; set; }
        /// <summary>
        /// AI激活码
        /// </summary>
        [JsonProperty("aiactivationcode")]
        public string AiActivationCode { get; set; }

        /// <summary>
        /// AI渠道编码
        /// </summary>
        [JsonProperty("aichannelname")]
        public string AiChannelName { get; set; }

        /// <summary>
        /// 门店渠道商AI渠道编码
        /// </summary>
        [JsonProperty("aichannelcode")]
        public string AiChannelCode { get; set; }

        /// <summary>
        /// 门店渠道商编码
        /// </summary>
        [JsonProperty("servercode")]
        public string ServerCode { get; set; }

        /// <summary>
        /// 门店渠道商联系电话
        /// </summary>
        [JsonProperty("servertel")]
        public string ServerTel { get; set; }

        /// <summary>
        /// 门店渠道商联系人名称
        /// </summary>
        [JsonProperty("servername")]
        public string ServerName { get; set; }

        /// <summary>
        /// AI配置信息(
        /// 不为空时为以下(1:关闭称重;2:学习弹窗风格,字符;3:关闭屏保机制)
        /// （1、什么都没开放；2、只开置疑弹窗；3、只开关闭称重；4、只开双屏识别；5、开放前面4个功能；）
        /// </summary>
        [JsonProperty("channelconfig")]
        public int Channelconfig { get; set; }
    }
}
