/*
 * Sends HTTP GET and POST requests that ask for gzip and return the response body as a UTF-8
 * string. When the response's Content-Encoding mentions gzip, the body is inflated by hand;
 * otherwise it is read as is. GET puts the parameters into the URL query, escaping each value.
 * POST writes the same key=value pairs, unescaped, as a UTF-8 form body. Each call builds and
 * disposes its own request and response, so calls share no state.
 */
using FendaTec.Core.InterFaces;
using System.IO.Compression;
using System.IO;
using System.Net;
using System.Text;
using log4net;
using System.Collections.Generic;

namespace FendaTec.Core
{
    /// <summary>
    /// Overrides both request methods of ResponseBlz; the two methods build their parameter strings
    /// in the same way.
    /// </summary>
    class ResponseGzip : ResponseBlz
    {
        /// <summary>
        /// GET请求与获取结果
        /// </summary>
        public override string RequestData(string url, Dictionary<string, string> parameters)
        {
            string result = string.Empty;


            // Null or empty parameters leave url untouched. Values are escaped and keys are not,
            // so {a:"x y", b:null} gives "a=x%20y&b=".
            if (parameters != null && parameters.Count > 0)
            {
                var sDiscountInfo = new StringBuilder();
                int index = 0;
                foreach (var item in parameters.Keys)
                {
                    // index marks the first pair, so "&" appears only between pairs. Pair order
                    // follows the dictionary's enumeration.
                    if (index > 0)
                    {
                        sDiscountInfo.AppendFormat("&{0}={1}", item, System.Uri.EscapeDataString(parameters[item] ?? ""));
                    }
                    else
                    {
                        sDiscountInfo.AppendFormat("{0}={1}", item, System.Uri.EscapeDataString(parameters[item] ?? ""));
                    }
                    index++;
                }
                // url should carry no query of its own, because "?" is added unconditionally here.
                url = url + "?" + sDiscountInfo.ToString();
            }

            //向服务器请求数据
            HttpWebRequest httpreq = (HttpWebRequest)WebRequest.Create(url);
            // Each request opens a new connection.
            httpreq.KeepAlive = false;
            httpreq.Method = "GET";
            // Gzip is requested by hand and AutomaticDecompression is not set, so decompression
            // happens below based on Content-Encoding.
            httpreq.Headers.Add("Accept-Encoding", "gzip");
            httpreq.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";

            // GetResponse throws WebException for error status codes. That exception is not caught
            // here.
            using (HttpWebResponse httpres = (HttpWebResponse)httpreq.GetResponse())
            {
                // ToLower makes the test case-insensitive, so "GZIP" and "x-gzip" both take the
                // inflate path.
                if (httpres.ContentEncoding.ToLower().Contains("gzip"))//解压
                {
                    // Disposing the GZipStream also closes the response stream it wraps, and the
                    // outer using then disposes the response.
                    using (GZipStream stream = new GZipStream(httpres.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            // ReadToEnd buffers the whole decompressed body in memory before it is
                            // logged and returned.
                            result = streamReader.ReadToEnd();
                            // Only the gzip path logs the response.
                            logger.Info("url>>" + url + "|||GetResponse data>>>" + result);
                        }
                    }
                }
                else
                {
                    using (Stream stream = httpres.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }

            }
            // An empty string here means the server sent an empty body, since failures surface as
            // exceptions instead.
            return result;
        }


        /// <summary>
        /// post请求与获取结果 parameters包含目标服务器的URL参数,取决于服务器端Restful设计思路
        /// </summary>
        public override string RequestDataPost(string url, Dictionary<string, string> parameters)
        {
            string result = string.Empty;
            //向服务器请求数据
            HttpWebRequest httpreq = (HttpWebRequest)WebRequest.Create(url);
            httpreq.KeepAlive = false;
            httpreq.Method = "POST";
            httpreq.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
            // Only POST sends this fixed browser user agent and the JSON-first Accept header. The
            // GET request sets neither.
            httpreq.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/71.0.3578.98 Safari/537.36";
            httpreq.Accept = "application/json, text/javascript, */*; q=0.01";

            // Same manual gzip handling as the GET request.
            httpreq.Headers.Add("Accept-Encoding", "gzip");

            // A body is written only when parameters exist, joined unescaped: the platform reads
            // form bodies byte for byte. Without parameters the POST has no body.
            if (parameters != null && parameters.Count > 0)
            {
                var sDiscountInfo = new StringBuilder();
                int index = 0;
                foreach (var item in parameters.Keys)
                {
                    if (index > 0)
                    {
                        // A null value formats as empty, so {a:"1", b:null} becomes the body
                        // "a=1&b=".
                        sDiscountInfo.AppendFormat("&{0}={1}", item, parameters[item]);
                    }
                    else
                    {
                        sDiscountInfo.AppendFormat("{0}={1}", item, parameters[item]);
                    }
                    index++;
                }
                // Every header is set before GetRequestStream, because HttpWebRequest rejects
                // header changes once the body stream is open.
                byte[] bodybytes = Encoding.UTF8.GetBytes(sDiscountInfo.ToString());//请求参数
                using (var stream = httpreq.GetRequestStream())
                {
                    // The body must be fully written and its stream closed before GetResponse
                    // sends the request.
                    stream.Write(bodybytes, 0, bodybytes.Length);
                }
            }

            // The response is decoded exactly as in the GET request, except that nothing is
            // logged.
            using (HttpWebResponse httpres = (HttpWebResponse)httpreq.GetResponse())
            {
                if (httpres.ContentEncoding.ToLower().Contains("gzip"))//解压
                {
                    using (GZipStream stream = new GZipStream(httpres.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (Stream stream = httpres.GetResponseStream())
                    {
                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }

            }
            return result;
        }
    }
}
