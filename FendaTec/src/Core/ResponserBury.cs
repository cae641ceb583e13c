/*
 * ResponseBlz variant that sends the parameters as Base64-encoded JSON in the query string with a
 * three-second timeout, for both GET and POST. Both methods wait for the response, dispose it
 * unread and return an empty string, so callers learn only whether the request succeeded or threw.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace FendaTec.Core
{
    class ResponserBury : ResponseBlz
    {
        /// <summary>
        /// Http/Get请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string RequestData(string url, Dictionary<string, string> parameters)
        {
            string data = string.Empty;
            if (parameters != null && parameters.Count > 0)
            {
                var parms = JsonConvert.SerializeObject(parameters);
                // The whole query is the Base64 text with no key name: {a:"1"} serializes to
                // {"a":"1"} and gives "?eyJhIjoiMSJ9"; any +, / or = in the Base64 is appended
                // unescaped.
                url = url + "?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(parms));
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "GET";
            // Timeout is in milliseconds, so 3 * 1000 is three seconds; a slower server makes
            // GetResponse throw WebException.
            request.Timeout = 3 * 1000;
            request.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/71.0.3578.98 Safari/537.36";
            request.Accept = "application/json, text/javascript, */*; q=0.01";

            // The response is disposed without its body being read; data is never assigned, so the
            // method always returns "".
            using (var response = (HttpWebResponse)request.GetResponse())
            {
            }
            return data;
        }


        /// <summary>
        /// Http/Post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string RequestDataPost(string url, Dictionary<string, string> parameters)
        {
            string data = string.Empty;
            if (parameters != null && parameters.Count > 0)
            {
                var parms = JsonConvert.SerializeObject(parameters);
                // POST also puts the parameters in the URL, not in the body.
                url = url + "?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(parms));
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Method = "POST";
            request.Timeout = 3 * 1000;
            request.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/71.0.3578.98 Safari/537.36";
            request.Accept = "application/json, text/javascript, */*; q=0.01";

            // An empty body is still written, so the request stream is opened and closed before
            // GetResponse.
            var postData = Encoding.UTF8.GetBytes("");
            using (var stream = request.GetRequestStream())
            {
                stream.Write(postData, 0, postData.Length);
            }

            // As with GET, the response is only waited for and disposed, and the empty data string
            // is returned.
            using (var response = (HttpWebResponse)request.GetResponse())
            {
            }
            return data;
        }
    }
}
