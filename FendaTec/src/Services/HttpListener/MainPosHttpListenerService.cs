/*
 * Runs one static HTTP listener on the main point-of-sale machine and answers each POST under the
 * mainposapi prefix with a JSON HttpListenerResponseBase. Start builds the prefix with
 * GetListenerAddress and begins the first asynchronous accept. HttpListenerAsyncResult queues the
 * next accept before handling the current request, so requests keep arriving. A request is refused
 * with code 501, 502 or 503 when the machine is offline, nobody is logged in (except for
 * transferApi), or it is not in main mode; otherwise it goes to the print relay or to
 * HandleRequest. Any error in the callback closes and restarts the listener, and the shared
 * _listener field lets callbacks tell the current listener from a replaced one.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;
using IPGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties;

namespace FendaTec.Services.HttpListener
{
    public class MainPosHttpListenerService
    {
        /// <summary>
        /// Shared by Start, Close and every callback; null means no listener runs, which is the
        /// only state in which Start creates one.
        /// </summary>
        private static System.Net.HttpListener _listener;

        public static void Start()
        {
            try
            {
                string address = GetListenerAddress();
                // Repeated Start calls add no second listener, and an empty address (loopback
                // host) starts nothing.
                if (_listener == null && !string.IsNullOrEmpty(address))
                {
                    _listener = new System.Net.HttpListener();
                    _listener.Prefixes.Add(address);
                    _listener.Start();
                    LogHelper.Info($"主收银机http监听启动:{address}");
                    // The listener itself is passed as state, so the callback can compare it with
                    // _listener and drop callbacks from an old instance.
                    _listener.BeginGetContext(HttpListenerAsyncResult, _listener);
                }
            }
            catch (Exception e)
            {
                // A failure here, such as a prefix that cannot be registered, closes the partly
                // built listener and clears the field, so a later Start can try again.
                Close();
                LogHelper.Error("MainPosHttpListenerService err", e);
            }
        }

        public static void Close()
        {
            try
            {
                // The field is cleared first, so the callbacks that Stop ends see a listener that
                // is no longer the current one.
                var listener = _listener;
                _listener = null;
                listener?.Stop();
                listener?.Close();
            }
            catch (Exception e)
            {
                LogHelper.Error("MainPosHttpListenerService.Close err", e);
            }
        }

        private static string GetListenerAddress()
        {
            // Only the first resolved address is used; an empty list throws here, and Start
            // catches and logs it.
            IPAddress[] addressIP = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            if (addressIP[0].ToString() != "127.0.0.1")
            {
                AppContext.Instance.Ip = addressIP[0].ToString();
                return string.Format("http://{0}:{1}/mainposapi/", AppContext.Instance.Ip, RuntimeContext.Instance.MainPosHttpPort);
            }

            return "";
        }

        /// <summary>
        /// Returns true when any active TCP listener on this machine already uses the port, that
        /// is, when the port is taken.
        /// </summary>
        public static bool CheckPort(int port)
        {
            var connectionInfoLst = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            foreach (var connectionInfo in connectionInfoLst)
            {
                if (connectionInfo.Port == port)
                    return true;
            }
            return false;
        }
        private static void HttpListenerAsyncResult(IAsyncResult ar)
        {
            // Sent unchanged when the request is not a POST or has no body stream.
            HttpListenerResponseBase response = new HttpListenerResponseBase()
            {
                Success = "0",
                ErrorMsg = "不是post请求或者传过来的数据为空"
            };
            try
            {
                // A callback left over from a listener that was closed and replaced is dropped, so
                // it neither ends on nor restarts the new listener.
                if (_listener != null && ar.AsyncState == _listener)
                {
                    if(!_listener.IsListening)
                        _listener.Start();
                    
                    // The next accept is queued before EndGetContext, so the listener keeps
                    // accepting while this request is handled.
                    _listener.BeginGetContext(HttpListenerAsyncResult, _listener);
                    HttpListenerContext ctx = _listener.EndGetContext(ar);
                    HttpListenerRequest request = ctx.Request;
                    HttpListenerResponse context = ctx.Response;
                    ctx.Response.AppendHeader("Access-Control-Allow-Credentials", "true");
                    ctx.Response.AppendHeader("Access-Control-Allow-Origin", "*");
                    ctx.Response.AppendHeader("Access-Control-Allow-Headers",
                        "Origin,Content-Type,Accept,x-requested-with,Authorization,zl-request-source,zl-request-test,Access-Control-Expose-Headers");
                    ctx.Response.AppendHeader("Access-Control-Allow-Method", "POST,OPTIONS");
                    ctx.Response.ContentType = "application/json;charset=UTF-8";
                    ctx.Response.AddHeader("Content-type", "application/json;charset=UTF-8");
                    ctx.Response.ContentEncoding = Encoding.UTF8;
                    if (request.HttpMethod == "POST" && request.InputStream != null)
                    {
                        string readToEnd = new StreamReader(request.InputStream).ReadToEnd();
                        // Substring(12) drops the 12-character "/mainposapi/"; for
                        // "/mainposapi/getOrder?id=3" this gives "getOrder?id=3", and the query
                        // cut below leaves "getOrder".
                        string serviceName = request.RawUrl.Substring(12).Trim('/');
                        if (serviceName.IndexOf('?') != -1)
                            serviceName = serviceName.Substring(0, serviceName.IndexOf('?'));
                        
                        // transferApi is the one service exempt from the login check.
                        bool needLogin = serviceName != "transferApi" &&
                                         (LoginUserManager.Instance.UserEntity == null || !LoginUserManager.Instance.Login);
                        // The checks run in this order, so an offline machine reports 501 even
                        // when nobody is logged in.
                        if (RuntimeContext.Instance.NetworkStatus != "1")
                        {
                            response.ErrorCode = "501";
                            response.ErrorMsg = "主收银机已离线";
                        }
                        else if (needLogin)
                        {
                            response.ErrorCode = "502";
                            response.ErrorMsg = "请先登录主收银机";
                        }
                        else if (!RuntimeContext.Instance.IsMainPos)
                        {
                            response.ErrorCode = "503";
                            response.ErrorMsg = "该模式不提供该服务";
                        }
                        else
                        {
                            // The prefix itself takes the print relay ({header:{serviceName},body}).
                            response = serviceName == "" ? HttpListenerService.HandleRequest(readToEnd) : HandleRequest(serviceName, readToEnd);
                        }
                    }
                    string strJson = JsonConvert.SerializeObject(response);
                    // The length is counted in UTF-8 to match the StreamWriter's default encoding;
                    // disposing the writer closes the output stream and ends the response.
                    context.ContentLength64 = Encoding.UTF8.GetByteCount(strJson);
                    context.ContentType = "application/json;charset=UTF-8";
                    using (StreamWriter writer = new StreamWriter(context.OutputStream))
                        writer.Write(strJson);
                }

            }
            catch(Exception e)
            {
                // Any exception, even from a single bad request, tears down the listener; Close
                // clears _listener, so Start builds a fresh one.
                LogHelper.Error("异步监听处理异常", e);
                Close();
                Start();
            }

        }

        /// <summary>
        /// Wraps the service name and raw body as a key/param JSON argument, runs it through
        /// HttpListenerMethod.Invoke and maps the ServiceResult: IsSuccess becomes "1" or "0", and
        /// the message, code and data are copied over.
        /// </summary>
        private static HttpListenerResponseBase HandleRequest(string serviceName, string content)
        {
            HttpListenerResponseBase response = new HttpListenerResponseBase()
            {
                Success = "0",
            };
            try
            {
                Actions.BaseAction.JsonArgument jsonArgument =
                    new Actions.BaseAction.JsonArgument()
                    {
                        key = serviceName,
                        param = content
                    };
                string json = JsonConvert.SerializeObject(jsonArgument);
                HttpListenerMethod httpListenerMethod = new HttpListenerMethod();
                ServiceResult serviceResult = httpListenerMethod.Invoke(json);
                response.Success = serviceResult.IsSuccess? "1" : "0";
                response.ErrorMsg = serviceResult.ErrorMessge;
                response.ErrorCode = serviceResult.errorCode;
                response.Data = serviceResult.Data;
                return response;
            }
            catch (Exception e)
            {
                LogHelper.Error("主收银机HttpListener接口异常", e);
                // On an exception Success stays "0" and only the prefixed message is returned,
                // with no error code or data.
                response.ErrorMsg = "系统异常：" + e.Message;
                return response;
            }
        }
    }
}
