/*
 * HTTP helper that sends form-style GET and POST requests with HttpWebRequest and returns the
 * response body read as UTF-8. GET puts the parameters in the query string and POST writes them as
 * the request body. Both turn KeepAlive off and read the whole response synchronously. Both
 * methods are virtual so that subclasses can change how parameters are sent.
 */
using log4net;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;

namespace FendaTec.Core
{
    class ResponseBlz : IResponse
    {
        protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Http/Get请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual string RequestData(string url, Dictionary<string, string> parameters)
        {
            string data = string.Empty;

          
            // Pairs are joined in key order as given, with values URL-encoded; {a:1, b:2} gives
            // "?a=1&b=2". A value containing & or = is escaped and does not change the query.
            if (parameters != null && parameters.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int idx = 0;
                foreach (var key in parameters.Keys)
                {
                    if (idx > 0)
                    {
                        // Keys are inserted as they are, and a null value becomes an empty one
                        // after the =.
                        sb.AppendFormat("&{0}={1}", key, System.Uri.EscapeDataString(parameters[key] ?? ""));
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, System.Uri.EscapeDataString(parameters[key] ?? ""));
                    }
                    idx++;
                }

                url = url + "?" + sb.ToString();
            }

            // GetResponse throws WebException for HTTP error statuses and network failures;
            // nothing here catches it, so callers receive the exception.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";


            using (var stream = request.GetResponse().GetResponseStream())
            {
                // The body is decoded as UTF-8 whatever charset the response declares.
                using (var sr = new System.IO.StreamReader(stream, Encoding.UTF8))
                {
                    data = sr.ReadToEnd();
                    // Logs the full URL, query included, and the whole body at info level.
                    logger.Info($"url>>{url}|||GetResponse data>>>{data}");
                    return data;
                }
            }
        }

        /// <summary>
        /// Http/Post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public virtual string RequestDataPost(string url, Dictionary<string, string> parameters)
        {
            string data = string.Empty;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/71.0.3578.98 Safari/537.36";
            request.Accept = "application/json, text/javascript, */*; q=0.01";

            // With no parameters nothing is written, and the POST goes out with an empty body.
            if (parameters != null && parameters.Count > 0)
            {

                StringBuilder sb = new StringBuilder();

                int idx = 0;
                foreach (var key in parameters.Keys)
                {
                    if (idx > 0)
                    {
                        // Unlike GET, keys and values are written unencoded, so a value containing
                        // & or = splits into extra fields; a null value gives an empty field.
                        sb.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    idx++;
                }

                byte[] postData = Encoding.UTF8.GetBytes(sb.ToString());
                // The request stream is closed before GetResponse is called, so the body is
                // complete when the request is sent.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(postData, 0, postData.Length);
                }
            }
            using (var stream = request.GetResponse().GetResponseStream())
            {
                using (var sr = new System.IO.StreamReader(stream, Encoding.UTF8))
                {
                    // The body is returned without logging, unlike RequestData.
                    data = sr.ReadToEnd();
                    return data;
                }
            }
        }
    }
}
