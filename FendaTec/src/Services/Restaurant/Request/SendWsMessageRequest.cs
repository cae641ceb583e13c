namespace FendaTec.Services.Restaurant.Request
{
    /// <summary>
    /// 指定推送消息
    /// </summary>
    public class SendWsMessageRequest
    {
        /// <summary>
        /// 客户端id--logininfo.clientid
        /// </summary>
        public string clientId { get; set; }
        /// <summary>
        /// 消息体，json字符串
        /// </summary>
        public string message { get; set; }
    }
}
