/*
 * Turns a JSON print request into a script call for the embedded browser engine. HandleRequest
 * parses the header/body envelope and maps the lowercased service name to one of three H5 print
 * functions. It passes the body text as an encoded single-quoted script argument and returns a
 * response envelope whose Success stays "0" unless the script was handed to the engine.
 */
using System;
using Newtonsoft.Json;
using FendaTec.Core;
using FendaTec.Utils;

namespace FendaTec.Services.HttpListener
{
    public class HttpListenerService
    {
        public static HttpListenerResponseBase HandleRequest(string content)
        {
            // Starts as a failure; only the dispatch path at the end sets Success to "1", so every
            // early return and the catch report "0".
            HttpListenerResponseBase baseResponse = new HttpListenerResponseBase()
            {
                Success = "0",
            };
            try
            {
                if (string.IsNullOrEmpty(content))
                {
                    baseResponse.ErrorMsg = "请求内容为空";
                    return baseResponse;
                }
                HttpListenerRequestBase<object> request =
                    JsonConvert.DeserializeObject<HttpListenerRequestBase<object>>(content);
                if (request == null)
                {
                    baseResponse.ErrorMsg = "请求数据有误";
                    return baseResponse;
                }

                // A request without a header or without serviceName throws here and ends in the
                // catch block, which returns a failure response carrying the exception message.
                string serviceName = request.Header.ServiceName.ToLower();
                string methodNameScript = "";
                // Matching is case-insensitive through ToLower, e.g. "PrintLabel" selects
                // printLabelH5; any other name leaves the script empty and is rejected below.
                switch (serviceName)
                {
                    case "printticket":
                        methodNameScript = $"printTicketH5('{CefCoreServices.EncodeScriptParam(request.Body.ToString())}');";
                        break;
                    case "printlabel":
                        methodNameScript = $"printLabelH5('{CefCoreServices.EncodeScriptParam(request.Body.ToString())}');";
                        break;
                    case "printtriplicate":
                        methodNameScript = $"printTriplicateH5('{CefCoreServices.EncodeScriptParam(request.Body.ToString())}');";
                        break;
                }

                if (methodNameScript == "")
                {
                    baseResponse.ErrorMsg = "请求数据有误，请核实";
                    return baseResponse;
                }
                CefCoreServices.Engine.NewCallbackCore("", methodNameScript);
                baseResponse.Success = "1";
                baseResponse.ErrorMsg = "打印成功";
                return baseResponse;
            }
            catch (Exception e)
            {
                LogHelper.Error("Http打印异常", e);
                baseResponse.ErrorMsg = "Http打印异常：" + e.Message;
                return baseResponse;
            }
        }
    }
    
}
