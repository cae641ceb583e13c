/*
 * Handles the "goto" service call. It reads url and blank from a dynamic argument and navigates
 * the main CefSharp browser. A blank of "1" or "0" first opens the url in a window the size of the
 * desktop through JavaScript; "1" stops there, while any other value goes on to load the url in
 * the main browser itself. Before that load, a url that is not a web address and starts with "/"
 * becomes a hash route of the local HTML5 page, and the current address is pushed onto the shared
 * UrlStack so that goBack can return to it.
 */
using System;
using CefSharp;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "goto")]
    internal class BrowserService1 : ServiceSupplyLogic
    {
        /// <summary>
        /// 需要跳转的url ，如果不带http 则会使用本地跳转。
        /// 如果url  带http 则使用网页连接进行跳转。
        /// </summary>
        /// <param name="url">需要访问的url</param>
        [ServiceMethodExecuter]
        public ServiceResult Exectuer(object url)
        {
            string u = ((dynamic)url).url;
            // A missing blank becomes "", so the Equals check below always has a string to
            // compare.
            string blankstr = ((dynamic)url).blank ?? "";
            var Browser = CefCoreServices.Engine.MainBrowser;
            if (!string.IsNullOrEmpty(blankstr))
            {
                switch (blankstr)
                {
                    case "1":
                        // JsonConvert.ToString quotes and escapes the url into a JavaScript string
                        // literal; the '_blank' target opens a new window on every call.
                        Browser.ExecuteScriptAsync($"window.open({JsonConvert.ToString(u.ToString())},'_blank','height={User32API.DESKTOP.Height}, width={User32API.DESKTOP.Width}, top=0, left=0, toolbar=0, menubar=0, scrollbars=0, resizable=0,location=0, statusbar=0, fullscreen=1');");
                        break;
                    case "0":
                        // The fixed name 'hook' makes window.open reuse that same window on later
                        // calls instead of opening another one.
                        Browser.ExecuteScriptAsync($"window.open({JsonConvert.ToString(u.ToString())},'hook','height={User32API.DESKTOP.Height}, width={User32API.DESKTOP.Width}, top=0, left=0, toolbar=no, menubar=no, scrollbars=no, resizable=no,location=no, status=no, fullscreen=yes');");
                        break;
                }

            }

            // Only "1" returns here; "0" has already opened the popup and still falls through to
            // load the url in the main browser.
            if (blankstr.Equals("1"))
            {
                return new ServiceResult { Data = "url is load", IsSuccess = true };
            }
            else
            {
                if (!RegexUtil.IsUrl(u))
                {
                    var path = AppDomain.CurrentDomain.BaseDirectory + "Html\\" + AppContext.Instance.HTML5FileName;
                    var title = "file:///" + path.Replace("\\", "/");
                    var prefix = GetIndexPath(title);
                    if (u.Trim()[0] == '/') u = prefix + "#" + u;
                    if (AppContext.Instance.Debug)
                    {
                        Browser.ExecuteScriptAsync("alert(" + JsonConvert.ToString("跳转url【" + u + "】") + ")");
                    }
                }
                var oldurl = Browser.Address;
                // The address is pushed before Load replaces it, so the goBack service pops the
                // page that was shown before this jump.
                RuntimeContext.Instance.UrlStack.Push(oldurl);


                Browser.Load(u);
                return new ServiceResult { Data = "url is load", IsSuccess = true };
            }
        }

        private string GetIndexPath(string u)
        {
            // Keeps only the text before the first '#', or the whole string if it has none.
            return u.Split('#')[0];
        }
    }
}
