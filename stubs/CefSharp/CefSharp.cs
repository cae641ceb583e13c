// Stand-in for CefSharp, the Chromium browser that hosts the POS page. It renders nothing.
// Every script run in a frame is written to standard output as one line, "[<browser name>] <script>".
// It also stands for the page: each line read from standard input of the form name.method(argument)
// is delivered to the .NET object bound under name (method names camel-cased as CefSharp binds them).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser
    {
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }

        IFrame GetFrame(string name);
    }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);

        Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public object Result { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetBrowser().MainFrame.ExecuteJavaScriptAsync(script);
        }
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = false);
    }

    /// <summary>
    /// The objects bound under their names, and the reader of standard input that plays the page's calls.
    /// </summary>
    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private static readonly ConcurrentDictionary<string, object> objects = new ConcurrentDictionary<string, object>();
        private static readonly Regex call = new Regex(@"^\s*(\w+)\.(\w+)\((.*)\)\s*;?\s*$");
        private static int reading;

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            objects[name] = objectToBind;
            if (Interlocked.Exchange(ref reading, 1) == 0)
                new Thread(Read) { IsBackground = true, Name = "page" }.Start();
        }

        private static void Read()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                var m = call.Match(line);
                if (!m.Success || !objects.TryGetValue(m.Groups[1].Value, out var target))
                {
                    Console.WriteLine("[page] not a bound call: " + line);
                    continue;
                }
                var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(i => string.Equals(i.Name, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
                if (method == null)
                {
                    Console.WriteLine("[page] no method: " + line);
                    continue;
                }
                var args = method.GetParameters().Length == 0 ? new object[0] : new object[] { Argument(m.Groups[3].Value.Trim()) };
                try
                {
                    var result = method.Invoke(target, args);
                    if (method.ReturnType != typeof(void))
                        Console.WriteLine("[page] " + m.Groups[1].Value + "." + m.Groups[2].Value + " returned " + result);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("[page] " + ex.InnerException);
                }
            }
        }

        /// <summary>
        /// A JavaScript string literal in single or double quotes becomes its text; anything else is passed as written.
        /// </summary>
        private static string Argument(string text)
        {
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
                return Regex.Unescape(text.Substring(1, text.Length - 2).Replace("\\'", "'"));
            return text;
        }
    }

    internal class Frame : IFrame
    {
        private readonly string browserName;

        public Frame(string browserName)
        {
            this.browserName = browserName;
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            Console.WriteLine("[" + browserName + "] " + code);
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            ExecuteJavaScriptAsync(script);
            return Task.FromResult(new JavascriptResponse { Success = true });
        }
    }

    internal class Browser : IBrowser
    {
        public Browser(string name)
        {
            MainFrame = new Frame(name);
        }

        public IFrame MainFrame { get; }

        public IFrame GetFrame(string name)
        {
            return MainFrame;
        }
    }
}

namespace CefSharp.WinForms
{
    using System.Windows.Forms;

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private IBrowser browser;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public void Load(string url)
        {
            Address = url;
        }

        public IBrowser GetBrowser()
        {
            return browser ?? (browser = new Browser(Name));
        }
    }
}
