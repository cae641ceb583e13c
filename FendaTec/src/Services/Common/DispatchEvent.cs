/*
 * Raises DOM events in the main browser frame by building a JavaScript snippet and running it
 * asynchronously. Every string from the caller goes through JavaScriptStringEncode before it is
 * placed inside a single-quoted literal, so quotes or backslashes in it cannot end the literal
 * early.
 */
using System;
using System.Web;
using FendaTec.Core;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 广播事件
    /// </summary>
    class DispatchEvent : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public void Func(string msg = "empty",string navigator="#")
        {
            var ss = CefCoreServices.Engine.MainBrowser.GetBrowser().MainFrame;
            // Fires an 'onMsg' CustomEvent whose detail holds message and navigator, which are
            // 'empty' and '#' when no arguments are given. The script is queued, not awaited.
            ss.ExecuteJavaScriptAsync("window.dispatchEvent(new CustomEvent('onMsg',{ detail:{message:'" + HttpUtility.JavaScriptStringEncode(msg) + "', navigator:'"+ HttpUtility.JavaScriptStringEncode(navigator) + "'}}))");
        }

        /// <summary>
        /// 发送自定义事件
        /// </summary>
        /// <param name="eventName"></param>
        public void CustomEvent(string eventName)
        {
          var ss = CefCoreServices.Engine.MainBrowser.GetBrowser().MainFrame;
          // This event has no detail, so listeners learn only that eventName fired.
          ss.ExecuteJavaScriptAsync("window.dispatchEvent(new CustomEvent('"+HttpUtility.JavaScriptStringEncode(eventName)+"'))");
        }
    }
}
