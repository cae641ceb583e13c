/*
 * Static helpers that push AI detection messages to the front end and make JSON HTTP calls.
 * PushDetectMsg passes a message to the notify callback held by WebSocketHost.Instance. HttpPost
 * and HttpGet read the response body as UTF-8 text and deserialize it with Json.NET into T,
 * returning default(T) for an empty body. When a WebException carries a response, the error body
 * is deserialized in the same way, so a caller can receive a server error payload as an ordinary
 * result. Any other exception is caught, its text goes into the error out parameter, and
 * default(T) is returned.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using FendaTec.Bizlogic;

namespace FendaTec.Services.AI
{
    /// <summary>
    /// AI机的通常方法
    /// </summary>
    public class AICommonUtils
    {
        /// <summary>
        /// AI第一阶段识别的结果推送给前台
        /// </summary>
        public static void PushDetectMsg(String msg)
        {
            // The callback is read once into a local, so the null check and the call use the same
            // delegate. If no callback is registered, the message is dropped without any error.
            var firstNoticeFrontFunc = WebSocketHost.Instance.NoticeFrontFunc;
            // Each call passes a freshly generated random integer as the second argument.
            firstNoticeFrontFunc?.Invoke(msg, new Random().Next());
        }

        /// <summary>
        /// post提交
        /// </summary>
        /// <param name="requestUrl">URL</param>
        /// <param name="requestData">参数 如: a=1&b=2</param>
        /// <param name="error">out参数,异常信息</param>
        /// <returns>成功返回结果,返回null则请求失败,注意判断error的内容</returns>
        public static T HttpPost<T>(string requestUrl, string requestData, out string error,out int httpStatusCode,int timeout= 30000)
        {
            string responseContent = string.Empty;
            error = string.Empty;
            // The status code starts at 200. A failure that produces no HTTP response leaves it at
            // 200, so callers must check error rather than the status code.
            httpStatusCode = 200;
            try
            {
                // A time-of-day tag is appended, so 14:05:09 gives "?tag=140509". Because a '?' is
                // added unconditionally, requestUrl is expected to carry no query string of its
                // own.
                requestUrl = $"{requestUrl}?tag={DateTime.Now.ToString("HHmmss")}";
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);   
                // The body is encoded as UTF-8, and ContentLength counts bytes, not characters. A
                // two-character Chinese string therefore gives a length of 6.
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(requestData);          
                webRequest.Method = "Post";                      
                webRequest.ContentType = "application/json";               
                webRequest.ContentLength = bs.Length;
                // The timeout is in milliseconds, so the default of 30000 is 30 seconds.
                webRequest.Timeout = timeout;
                // With keep-alive off, the connection is closed after each call. With
                // Expect100Continue off, the body is sent at once instead of first waiting for a
                // 100 Continue reply.
                webRequest.KeepAlive = false;
                webRequest.ServicePoint.Expect100Continue = false;

                // The body must be written and its stream closed before GetResponse is called.
                Stream requestStream = webRequest.GetRequestStream();               
                requestStream.Write(bs, 0, bs.Length);                 
                requestStream.Close();                    
                // GetResponse throws a WebException for 4xx and 5xx statuses. Those cases reach
                // the filtered catch below rather than the code that follows.
                HttpWebResponse webResponse= (HttpWebResponse)webRequest.GetResponse();
                var responseStream = webResponse.GetResponseStream();
                httpStatusCode = (int)webResponse.StatusCode;
                var contentEncoding = webResponse.Headers["Content-Encoding"];
                // Only an exact, case-sensitive "gzip" header triggers decompression. Any other
                // encoding value is read as raw bytes.
                if (!string.IsNullOrEmpty(contentEncoding) && string.Compare(contentEncoding, "gzip", StringComparison.Ordinal) == 0)
                {
                    responseStream = new System.IO.Compression.GZipStream(responseStream, System.IO.Compression.CompressionMode.Decompress);
                }
                if (responseStream != null)
                {
                    StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.UTF8);
                    responseContent = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                }         
                // An empty body yields default(T), which is null for reference types, even when
                // the status was a success.
                if (!string.IsNullOrEmpty(responseContent))
                {
                    return JsonConvert.DeserializeObject<T>(responseContent);
                }
                else
                {
                    return default(T);
                }                 
            }
            catch (WebException webEx) when (webEx.Response != null)
            {
                var msg = webEx.Message;
                // An error status arrives here. Its body is deserialized into T, so the caller
                // gets the server's error object as the result, with the status code and the
                // exception's message in error.
                using (WebResponse response = webEx.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    httpStatusCode = (int)httpResponse.StatusCode;
                    // error receives the exception's message, not the body. The body is read
                    // separately into msg.
                    error = msg;
                    using (Stream errData = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(errData))
                        {
                            msg = reader.ReadToEnd();
                            if (!string.IsNullOrEmpty(msg))
                            {
                                return JsonConvert.DeserializeObject<T>(msg);
                            }
                            else
                            {
                                return default(T);
                            }
                        }
                    };
                }
            }
            catch (Exception exp)
            {
                // The formatted exception text includes the URL after the tag was appended.
                error = string.Format("请求接口异常,请求地址：{0},异常：{1}",requestUrl, exp);
            }

            // Only the general catch reaches this line, because every path through the try block
            // returns.
            return default(T);
        }

        /// <summary>
        /// GET方式提交
        /// </summary>
        public static T HttpGet<T>(string requestUrl, string postDataStr, out string error)
        {
            var responseContent = "";
            error = "";
            try
            {
                // The '?' is left out only for an exact empty string. A null postDataStr is not
                // equal to "", so the URL ends with a bare '?'.
                HttpWebRequest webRequest =
                (HttpWebRequest)WebRequest.Create(requestUrl + (postDataStr == "" ? "" : "?") + postDataStr);
                webRequest.Method = "GET";
                webRequest.ContentType = "text/html;charset=UTF-8";
                // No timeout is set here, so the HttpWebRequest default of 100 seconds applies.
                var responseStream = ((HttpWebResponse)webRequest.GetResponse()).GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding("utf-8"));
                responseContent = streamReader.ReadToEnd();
                streamReader.Close();
                responseStream.Close();
                if (!string.IsNullOrEmpty(responseContent))
                {
                    return JsonConvert.DeserializeObject<T>(responseContent);
                }
                else
                {
                    return default(T);
                }
            }
            catch (WebException webEx) when (webEx.Response != null)
            {
                // Unlike HttpPost, this branch leaves error empty and reports no status code. An
                // error body returned from here looks the same to the caller as a successful one.
                var msg = webEx.Message;
                using (WebResponse response = webEx.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    using (Stream errData = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(errData))
                        {
                            msg = reader.ReadToEnd();
                            if (!string.IsNullOrEmpty(msg))
                            {
                                return JsonConvert.DeserializeObject<T>(msg);
                            }
                            else
                            {
                                return default(T);
                            }
                        }
                    };
                }
            }
            catch (Exception exp)
            {
                error = string.Format("请求接口异常,请求地址：{0},异常：{1}", requestUrl, exp);
            }

            return default(T);
        }
    }
}
