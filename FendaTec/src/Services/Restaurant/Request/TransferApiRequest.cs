/*
 * Describes an HTTP call to forward: the target URL, an optional header list and the body text. A
 * response shape pairs a single header with the returned body as a string.
 */
using System.Collections.Generic;

namespace FendaTec.Services.Restaurant.Request
{
    public class TransferApiRequest
    {
        /// <summary>
        /// 可以传null
        /// </summary>
        public List<PostHeader> postHeader { get; set; }
        /// <summary>
        /// 如果x-Www-FormUrlEncoded传key=value，如果是json传json字符串
        /// </summary>
        public string postData { get; set; }
        public string requestUrl { get; set; }
    }

    public class PostHeader
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Holds one header, not the list used on the request side.
    /// </summary>
    public class TransferApiResponse
    {
        public PostHeader Header { get; set; }
        public string Data { get; set; }
    }
}
