using System.Collections.Generic;

namespace FendaTec.Core
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    interface IResponse
    {
        string RequestData(string url, Dictionary<string, string> parameters);

        string RequestDataPost(string url, Dictionary<string, string> parameters);
    }
}
