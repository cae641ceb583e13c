/*
 * Sends HTTP requests to back-end endpoints and returns the bodies wrapped in CommonHttpResponse
 * or TransferApiResponse. Get, Post and PostInfo first add a version parameter to the caller's
 * dictionary. Then, on a till whose PosCashierRole is "2" and that has a MainPosIp, they try to
 * forward the call through MainPosHttpPost to the main till's transferApi endpoint, and they send
 * the request themselves only when that yields no body. GetGzip and the string HttpPost go
 * straight to the given URL, while the TransferApiRequest HttpPost rebuilds the URL from
 * EnvUrlHead and the request path. Every method except MainPosHttpPost adds a time-of-day tag to
 * the query string, and only Get writes the X-Switch-Env header into RuntimeContext.IsMaintain.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Net;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Common;
using FendaTec.Bizlogic;
using Newtonsoft.Json.Linq;
using FendaTec.Services.Restaurant.Request;

namespace FendaTec.Utils
{
    public class HttpHelper
    {
        public static readonly List<string> MainPosApiList = new List<string>()
        {
            "/zl.bs.unite.user.doLogin.v5/1.0.0/action",
            "/zl.bs.yxl.queryOemStatus.v5/1.0.0/action",
            "/zl.bs.pos.urms.yxlpos.username.login.v5/1.0.0/action",
            "/zl.bs.pos.urms.yxlpos.getshoplist.v5/1.0.0/action",
            "zl.bs.pos.urms.yxl.judgesinglebranch.login.v5/1.0.0/action",
            "/zl.bs.pos.urms.yxlpos.selectbranch.login.v5/1.0.0/action"
        };

        #region 转发主pos接口

        /// <summary>
        /// 转发主pos接口
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static CommonHttpResponse MainPosTransferApi(string url, Dictionary<string, string> parameters)
        {
            // IsSuccess is the signal that Get, Post and PostInfo act on: false means the call was
            // not forwarded and they must send it themselves. So it starts false and becomes true
            // only once a forwarded body comes back.
            CommonHttpResponse resultRes = new CommonHttpResponse();
            resultRes.IsSuccess = false;
            // Forwarding happens only on a till with PosCashierRole "2" and a non-empty MainPosIp;
            // on any other till this returns at once with IsSuccess false.
            if (RuntimeContext.Instance.PosCashierRole == "2" && !string.IsNullOrEmpty(RuntimeContext.Instance.MainPosIp))
            {
                var tempBaseUrl = Core.EnvironmentCache.Instance.EnvUrlHead.Replace("{0}", "");
                var tempRequestBody = url.Replace(tempBaseUrl, "");
                // The parameters, already holding _version, go as a JSON object in postData.
                // requestUrl is the URL before any query or tag is added, because callers forward
                // before they build one.
                var postData = JsonConvert.SerializeObject(parameters);
                var resultData = MainPosHttpPost(new TransferApiRequest() { requestUrl = url, postData = postData });
                // MainPosHttpPost leaves Data unassigned when its request throws, so a failed
                // forward falls through here with IsSuccess still false.
                if (!string.IsNullOrEmpty(resultData.Data))
                {
                    // A body that is not valid JSON for ServiceResult throws here. Get and
                    // PostInfo catch that exception, but in Post the forward sits outside any try,
                    // so it reaches Post's caller.
                    var jObject = (ServiceResult)JsonConvert.DeserializeObject(resultData.Data, typeof(ServiceResult));
                    resultRes.IsSuccess = true;
                    if (jObject.Data != null)
                    {
                        // Result then holds the body the main till got from the back end
                        // (transferApi's Data), as a direct call would return it. When Data is
                        // null, IsSuccess is still true and Result is left unset.
                        resultRes.Result = ((dynamic)jObject.Data).Data.ToString();
                    }
                }
            }
            return resultRes;
        }

        #endregion

        /// <summary>
        /// Adds the client version to the caller's own dictionary in place; for example,
        /// FileVersion 1.2.3 gives _version=V5_1.2.3. Dictionary.Add throws ArgumentException when
        /// the key is already present, so a dictionary already passed through Get, Post or PostInfo
        /// cannot be passed again unchanged. A null dictionary throws NullReferenceException.
        /// </summary>
        public static void ExternParamter(Dictionary<string, string> parameters)
        {
            parameters.Add("_version", "V5_" + AppContext.Instance.FileVersion);
        }
        public static CommonHttpResponse Get(string url, Dictionary<string, string> parameters)
        {
            ExternParamter(parameters);
            string result = string.Empty;
            CommonHttpResponse resultRes = new CommonHttpResponse();
            if (parameters == null || parameters.Count == 0)
            {
                resultRes.ErrorMessge = "参数异常";
                LogHelper.Error("url>>" + url + "|||GetResponse data>>>" + resultRes?.ToString(), new Exception("参数异常"));
                return resultRes;
            }
            try
            {
                #region 转发主pos接口

                // Forwarding is tried before the query string is built, so the main till gets the
                // bare URL plus the parameters as JSON. A forwarded result is returned as it is,
                // and IsMaintain is left untouched.
                var resultData = MainPosTransferApi(url, parameters);
                if (resultData.IsSuccess)
                {
                    return resultData;
                }

                #endregion

                // Joins the pairs as key=value separated by &, inserting values as they are
                // without URL encoding; for keys a and b with values 1 and 2 this gives a=1&b=2.
                StringBuilder sb = new StringBuilder();
                int count = 0;
                foreach (string key in parameters.Keys)
                {
                    if (count > 0)
                    {
                        sb.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    count++;
                }
                // For a url U and the pairs above, including _version, a call at 15:30:45 becomes
                // U?a=1&b=2&_version=V5_…&tag=153045. The tag changes every second, so the same
                // call made a second later has a different URL.
                url = url + "?" + sb.ToString();
                url = url + "&tag=" + DateTime.Now.ToString("HHmmss");
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.KeepAlive = false;
                webRequest.Method = "GET";
                webRequest.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
                // Sets 60 s here; Post, PostInfo and GetGzip keep the 100 s HttpWebRequest
                // default.
                webRequest.Timeout = 60000;
                webRequest.AutomaticDecompression = DecompressionMethods.GZip;
                // A status outside the success range makes GetResponse throw WebException, so such
                // replies end in the catch with the exception message in Result.
                using (HttpWebResponse webResposne = (HttpWebResponse)webRequest.GetResponse())
                {
                    // The header is lower-cased first, so GZIP or Gzip also select the GZipStream
                    // branch; HttpPost compares ordinally and matches only lowercase gzip.
                    if (webResposne.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        using (GZipStream stream = new GZipStream(webResposne.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (Stream stream = webResposne.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }

                    // Each direct Get that receives a response rewrites the shared
                    // RuntimeContext.IsMaintain: 1 when X-Switch-Env contains slave, 0 when the
                    // header is missing or holds anything else. Forwarded calls and the other
                    // methods leave it as it is.
                    if (webResposne.Headers["X-Switch-Env"] != null && webResposne.Headers["X-Switch-Env"].Contains("slave"))
                    {
                        RuntimeContext.Instance.IsMaintain = 1;
                    }
                    else
                    {
                        RuntimeContext.Instance.IsMaintain = 0;
                    }
                }
                // IsSuccess here means only that a body was read, whatever it says; service-level
                // errors have to be found in Result.
                resultRes.IsSuccess = true;
                resultRes.Result = result;
            }
            catch (Exception ex)
            {
                // On failure Result holds the exception message instead of a body, and IsSuccess
                // is not set true. The log line shows url with its query already appended, and
                // result is still empty unless reading had finished.
                resultRes.Result = ex.Message;
                LogHelper.Error("url>>" + url + "|||GetResponse data>>>" + result, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// Works like Get but sends the pairs as a form-encoded body. The forward, the tag and the
        /// request setup run outside the try, so an exception there, such as WebRequest.Create
        /// rejecting a malformed url, reaches the caller instead of being logged.
        /// </summary>
        public static CommonHttpResponse Post(string url, Dictionary<string, string> parameters)
        {
            ExternParamter(parameters);
            #region 转发主pos接口

            var resultData = MainPosTransferApi(url, parameters);
            if (resultData.IsSuccess)
            {
                return resultData;
            }

            #endregion

            string result = string.Empty;
            CommonHttpResponse resultRes = new CommonHttpResponse();

            // Only the tag goes into the query string, as in U?tag=153045; every parameter travels
            // in the body.
            url = url + "?tag=" + DateTime.Now.ToString("HHmmss");
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.KeepAlive = false;
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/71.0.3578.98 Safari/537.36";
            webRequest.Accept = "application/json, text/javascript, */*; q=0.01";
            webRequest.AutomaticDecompression = DecompressionMethods.GZip;
            if (parameters == null || parameters.Count == 0)
            {
                resultRes.ErrorMessge = "参数异常";
                LogHelper.Error("url>>" + url + "|||RequestDataPost data>>>" + resultRes?.ToString(), new Exception("参数异常"));
                return resultRes;
            }
            try
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;
                foreach (string key in parameters.Keys)
                {
                    if (count > 0)
                    {
                        sb.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    count++;
                }
                // The body is the same unencoded key=value&… text that Get builds for its query,
                // turned into UTF-8 bytes.
                byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
                using (Stream stream = webRequest.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (response.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        using (GZipStream gs = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(gs, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                }
                resultRes.IsSuccess = true;
                resultRes.Result = result;
            }
            catch (Exception ex)
            {
                resultRes.Result = ex.Message;
                LogHelper.Error("url>>" + url + "|||RequestDataPost data>>>" + result, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// Posts the dictionary as a JSON object, for example {"a":"1","_version":"V5_…"}, with a
        /// query that holds only the tag. Everything, forwarding included, runs inside the try, so
        /// each failure ends in the catch with the message in Result.
        /// </summary>
        public static CommonHttpResponse PostInfo(string url, Dictionary<string, string> parameters)
        {
            CommonHttpResponse resultRes = new CommonHttpResponse();
            string result = "";
            try
            {
                ExternParamter(parameters);

                #region 转发主pos接口

                var resultData = MainPosTransferApi(url, parameters);
                if (resultData.IsSuccess)
                {
                    return resultData;
                }

                #endregion

                url = url + "?tag=" + DateTime.Now.ToString("HHmmss");
                string postData = string.Empty;
                object objData = parameters;
                HttpWebRequest hwRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                hwRequest.Method = "POST";
                hwRequest.ContentType = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objData));
                hwRequest.ContentLength = data.Length;
                using (Stream reqStream = hwRequest.GetRequestStream())
                {
                    reqStream.Write(data, 0, data.Length);
                    reqStream.Close();
                }

                // The reply is read as UTF-8 text with no decompression step, unlike Get and Post.
                HttpWebResponse hwResponse = (HttpWebResponse)hwRequest.GetResponse();
                using (StreamReader sr = new StreamReader(hwResponse.GetResponseStream(), Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
                resultRes.IsSuccess = true;
                resultRes.Result = result;
                return resultRes;
            }
            catch (Exception ex)
            {
                resultRes.Result = ex.Message;
                LogHelper.Error("url>>" + url + "|||RequestDataPost data>>>" + result, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// Sends a GET without the _version key, without forwarding and without touching
        /// IsMaintain. The empty check does act here: a null or empty dictionary returns before any
        /// request, with ErrorMessge set and IsSuccess not set true.
        /// </summary>
        public static CommonHttpResponse GetGzip(string url, Dictionary<string, string> parameters)
        {
            string result = string.Empty;
            CommonHttpResponse resultRes = new CommonHttpResponse();
            if (parameters == null || parameters.Count == 0)
            {
                resultRes.ErrorMessge = "参数异常";
                LogHelper.Error("url>>" + url + "|||GetResponse data>>>" + resultRes?.ToString(), new Exception("参数异常"));
                return resultRes;
            }
            try
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;
                foreach (string key in parameters.Keys)
                {
                    if (count > 0)
                    {
                        sb.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    count++;
                }
                url = url + "?" + sb.ToString();
                url = url + "&tag=" + DateTime.Now.ToString("HHmmss");
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.KeepAlive = false;
                webRequest.Method = "GET";
                webRequest.ContentType = "application/x-www-form-urlencoded;characterSet:UTF-8";

                // Gzip is requested explicitly and AutomaticDecompression is left off, so
                // decompression depends on the GZipStream branch below matching the
                // Content-Encoding header.
                webRequest.Headers.Add("Accept-Language", "cs,en-us;q=0.7,en;q=0.3");
                webRequest.Headers.Add("Accept-Encoding", "gzip,deflate");

                using (HttpWebResponse webResposne = (HttpWebResponse)webRequest.GetResponse())
                {
                    if (webResposne.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        using (GZipStream stream = new GZipStream(webResposne.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (Stream stream = webResposne.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }
                        }
                    }
                }
                resultRes.IsSuccess = true;
                resultRes.Result = result;
            }
            catch (Exception ex)
            {
                resultRes.Result = ex.Message;
                LogHelper.Error("url>>" + url + "|||GetResponse data>>>" + result, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// POST请求配置
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="requestData"></param>
        /// <returns></returns>
        public static CommonHttpResponse HttpPost(string requestUrl, string requestData)
        {
            // Posts requestData as a JSON body to requestUrl plus a tag, with a 30 s timeout and a
            // sec-ver: 4 header. Failures are not logged; they are returned in Result with
            // IsSuccess false.
            CommonHttpResponse resultRes = new CommonHttpResponse();
            string Result = "";
            try
            {
                requestUrl = requestUrl + "?tag=" + DateTime.Now.ToString("HHmmss");
                HttpWebRequest hwRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                byte[] data = Encoding.UTF8.GetBytes(requestData);
                hwRequest.Method = "Post";
                hwRequest.ContentType = "application/json";
                hwRequest.ContentLength = data.Length;
                hwRequest.Timeout = 30 * 1000;
                hwRequest.KeepAlive = false;
                // With Expect100Continue off, the body goes out with the headers instead of
                // waiting first for a 100 Continue reply.
                hwRequest.ServicePoint.Expect100Continue = false;
                hwRequest.Headers.Add("sec-ver", "4");
                //写入Request内
                Stream reqStream = hwRequest.GetRequestStream();
                reqStream.Write(data, 0, data.Length);
                reqStream.Close();

                //接收返回
                HttpWebResponse hwResponse = (HttpWebResponse)hwRequest.GetResponse();
                Stream resStream = hwResponse.GetResponseStream();

                string contentCode = hwResponse.Headers["Content-Encoding"];
                // Matches only the exact lowercase value gzip; any other Content-Encoding, or
                // none, is read as plain text.
                if (!string.IsNullOrEmpty(contentCode) && string.Compare(contentCode, "gzip", StringComparison.Ordinal) == 0)
                {
                    resStream = new GZipStream(resStream, CompressionMode.Decompress);
                }

                if (resStream != null)
                {
                    StreamReader sr = new StreamReader(resStream, Encoding.UTF8);
                    Result = sr.ReadToEnd();
                    sr.Close();
                }
                if (resStream != null)
                {
                    resStream.Close();
                }
                resultRes.IsSuccess = true;
                resultRes.Result = Result;
                return resultRes;
            }
            catch (Exception ex)
            {
                resultRes.IsSuccess = false;
                // Result gets the tagged URL and the whole exception text through Format, stack
                // trace included.
                resultRes.Result = string.Format("请求接口异常,请求地址：{0},异常：{1}", requestUrl, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// Replays a TransferApiRequest against the configured environment, keeping only the path
        /// of requestUrl. For requestUrl X/zl.bs.yxl.queryOemStatus.v5/1.0.0/action?x=1, the path
        /// /zl.bs.yxl.queryOemStatus.v5/1.0.0/action fills the {0} of EnvUrlHead, and the original
        /// host and query are dropped.
        /// </summary>
        public static TransferApiResponse HttpPost(TransferApiRequest request)
        {
            TransferApiResponse resultRes = new TransferApiResponse();
            resultRes.Header = new PostHeader();
            string Result = "";
            try
            {
                var uri = new Uri(request.requestUrl);
                var currentMethod = uri.AbsolutePath;

                // A null EnvUrlHead leaves a URL of only ?tag=…, which WebRequest.Create rejects,
                // so the call ends in the catch.
                var requestUr = string.Format(Core.EnvironmentCache.Instance.EnvUrlHead ?? "", currentMethod);
                requestUr = requestUr + "?tag=" + DateTime.Now.ToString("HHmmss");
                HttpWebRequest hwRequest = (HttpWebRequest)WebRequest.Create(requestUr);
                byte[] data = Encoding.UTF8.GetBytes(request.postData);
                hwRequest.Method = "Post";
                hwRequest.ContentType = "application/json";
                hwRequest.ContentLength = data.Length;
                hwRequest.Timeout = 30 * 1000;
                hwRequest.KeepAlive = false;
                hwRequest.ServicePoint.Expect100Continue = false;

                #region  增加header信息
                // Each extra header is added as given. Headers.Add throws ArgumentException for
                // headers HttpWebRequest manages itself, such as Content-Type, and that also ends
                // in the catch.
                if (request.postHeader != null && request.postHeader.Count > 0)
                {
                    foreach (var item in request.postHeader)
                    {
                        hwRequest.Headers.Add(item.key, item.value);
                    }
                }

                #endregion

                //写入Request内
                Stream reqStream = hwRequest.GetRequestStream();

                reqStream.Write(data, 0, data.Length);
                reqStream.Close();

                //接收返回
                HttpWebResponse hwResponse = (HttpWebResponse)hwRequest.GetResponse();
                Stream resStream = hwResponse.GetResponseStream();

                string contentCode = hwResponse.Headers["Content-Encoding"];
                if (!string.IsNullOrEmpty(contentCode) && string.Compare(contentCode, "gzip", StringComparison.Ordinal) == 0)
                {
                    resStream = new GZipStream(resStream, CompressionMode.Decompress);
                }

                // The X-Switch-Env value, null when the header is absent, is handed back to the
                // caller instead of being written to IsMaintain. Header is replaced only once a
                // response has arrived; otherwise it stays the empty PostHeader set at the start.
                resultRes.Header = new PostHeader()
                {
                    key = "X-Switch-Env",
                    value = hwResponse.Headers["X-Switch-Env"]
                };

                if (resStream != null)
                {
                    StreamReader sr = new StreamReader(resStream, Encoding.UTF8);
                    Result = sr.ReadToEnd();
                    sr.Close();
                }
                if (resStream != null)
                {
                    resStream.Close();
                }
                resultRes.Data = Result;
                return resultRes;
            }
            catch (Exception ex)
            {
                // On failure Data holds an error text, so Data is non-empty on both paths and
                // emptiness alone cannot tell a failure from a reply.
                resultRes.Data = string.Format("请求接口异常,请求地址：{0},异常：{1}", request.requestUrl, ex);
            }
            return resultRes;
        }

        /// <summary>
        /// Sends the whole TransferApiRequest, requestUrl and postData together, as one JSON body
        /// to /mainposapi/transferApi on MainPosIp and MainPosHttpPort. This URL gets no tag.
        /// </summary>
        public static TransferApiResponse MainPosHttpPost(TransferApiRequest request)
        {
            TransferApiResponse resultRes = new TransferApiResponse();
            resultRes.Header = new PostHeader();
            string Result = "";
            try
            {
                var requestUr = string.Format("http://{0}:{1}/mainposapi/transferApi", RuntimeContext.Instance.MainPosIp, RuntimeContext.Instance.MainPosHttpPort);
                HttpWebRequest hwRequest = (HttpWebRequest)WebRequest.Create(requestUr);
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
                hwRequest.Method = "Post";
                hwRequest.ContentType = "application/json";
                hwRequest.ContentLength = data.Length;
                hwRequest.Timeout = 30 * 1000;
                hwRequest.KeepAlive = false;
                hwRequest.ServicePoint.Expect100Continue = false;

                #region  增加header信息
                if (request.postHeader != null && request.postHeader.Count > 0)
                {
                    foreach (var item in request.postHeader)
                    {
                        hwRequest.Headers.Add(item.key, item.value);
                    }
                }

                #endregion

                //写入Request内
                Stream reqStream = hwRequest.GetRequestStream();

                reqStream.Write(data, 0, data.Length);
                reqStream.Close();

                //接收返回
                HttpWebResponse hwResponse = (HttpWebResponse)hwRequest.GetResponse();
                Stream resStream = hwResponse.GetResponseStream();

                string contentCode = hwResponse.Headers["Content-Encoding"];
                if (!string.IsNullOrEmpty(contentCode) && string.Compare(contentCode, "gzip", StringComparison.Ordinal) == 0)
                {
                    resStream = new GZipStream(resStream, CompressionMode.Decompress);
                }

                resultRes.Header = new PostHeader()
                {
                    key = "X-Switch-Env",
                    value = hwResponse.Headers["X-Switch-Env"]
                };

                if (resStream != null)
                {
                    StreamReader sr = new StreamReader(resStream, Encoding.UTF8);
                    Result = sr.ReadToEnd();
                    sr.Close();
                }
                if (resStream != null)
                {
                    resStream.Close();
                }
                // Data is the main till's raw reply, which MainPosTransferApi then parses as a
                // ServiceResult.
                resultRes.Data = Result;
                return resultRes;
            }
            catch (Exception ex)
            {
                // Failures are only logged and Data is left unassigned, unlike
                // HttpPost(TransferApiRequest), which puts its error text in Data.
                LogHelper.Error(string.Format("请求接口异常,请求地址：{0}", request.requestUrl), ex);
            }
            return resultRes;
        }
    }
}
