/*
 * Sends a GET request to the given URL, reads the whole body as UTF-8 and returns it parsed as
 * untyped JSON.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace SilentUpdate.Bizlogic
{
    public class Resolver
    {
        public static object ResolveJson(string http)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(http);
            request.KeepAlive = false;
            request.Method = "GET";
            request.ContentType = "application/json;characterSet:UTF-8";

            // A non-success HTTP status or a network failure throws here, and the exception passes
            // to the caller.
            var httpResponse = request.GetResponse();//接口返回的数据
            using (var stream = httpResponse.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    var jsonSrtream = sr.ReadToEnd();
                    // With no target type, the parsed value is returned as a Json.NET token or a
                    // primitive, and an empty body yields null.
                    return JsonConvert.DeserializeObject(jsonSrtream);
                }
            }
        }
    }
}
