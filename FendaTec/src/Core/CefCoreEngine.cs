using CefSharp;
using CefSharp.WinForms;
using FendaTec.Core.CoreServices;
using Newtonsoft.Json;

namespace FendaTec.Core
{
    /// <summary>
    /// 在主屏和副屏页面中执行脚本
    /// </summary>
    public class CefCoreEngine
    {
        public ChromiumWebBrowser MainBrowser { get; set; }

        public ChromiumWebBrowser SecondScreenBrowser { get; set; }

        /// <summary>
        /// 在主屏的frame中执行脚本,frame为空时为主frame
        /// </summary>
        public void NewCallbackCore(string frame, string script)
        {
            var browser = MainBrowser?.GetBrowser();
            if (browser == null)
                return;
            var target = string.IsNullOrEmpty(frame) ? browser.MainFrame : browser.GetFrame(frame) ?? browser.MainFrame;
            target.ExecuteJavaScriptAsync(script);
        }

        public void ExecuteCallback(string function, object data)
        {
            NewCallbackCore("", Script(function, data));
        }

        public void ExecuteCallback<T>(string function, T data)
        {
            ExecuteCallback(function, (object)data);
        }

        public void ExecuteCallbackSecond<T>(string function, T data)
        {
            Callback2(function, data);
        }

        public void Callback(string function, object data)
        {
            Callback(function, "", data);
        }

        public void Callback(string function, string frame, object data)
        {
            NewCallbackCore(frame, Script(function, data));
        }

        public void Callback2(string function, object data)
        {
            SecondScreenBrowser?.ExecuteScriptAsync(Script(function, data));
        }

        public void EvaluateScriptAsync(string script)
        {
            MainBrowser?.GetBrowser()?.MainFrame.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// function('参数'):数值原样,字符串和对象(JSON)编码后加引号
        /// </summary>
        private static string Script(string function, object data)
        {
            if (data.IsNumeric())
                return function + "(" + data + ");";
            string text = data as string ?? JsonConvert.SerializeObject(data);
            return function + "('" + CefCoreServices.EncodeScriptParam(text) + "');";
        }
    }
}
