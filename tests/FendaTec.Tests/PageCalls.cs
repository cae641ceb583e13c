using System;
using System.IO;
using System.Linq;
using System.Threading;
using CefSharp.WinForms;
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Natives;

namespace FendaTec.Tests
{
    /// <summary>
    /// The page side of the browser stand-in: the executor as the program registers it, the two browsers,
    /// and the scripts they run, read back from standard output.
    /// </summary>
    public static class PageCalls
    {
        private static readonly StringWriter output = new StringWriter();

        static PageCalls()
        {
            if (RootFac.Root.GetService<IAction>() == null)
                RootFac.Root.Register<IAction, ServiceExecuter>(Lifetime.Root);
            if (RootFac.Root.GetService<AutoMapper.MapperConfiguration>() == null)
                RootFac.Root.Register(Services.Kds.KdsMapping.Configuration);
            CefCoreServices.Engine.MainBrowser = new ChromiumWebBrowser("about:blank") { Name = "main" };
            CefCoreServices.Engine.SecondScreenBrowser = new ChromiumWebBrowser("about:blank") { Name = "second" };
            Console.SetOut(TextWriter.Synchronized(new Tee(Console.Out)));
        }

        /// <summary>
        /// Keeps what is written for the tests and passes it on to the runner's output.
        /// </summary>
        private class Tee : TextWriter
        {
            private readonly TextWriter next;

            public Tee(TextWriter next)
            {
                this.next = next;
            }

            public override System.Text.Encoding Encoding => next.Encoding;

            public override void Write(char value)
            {
                lock (output)
                    output.Write(value);
                next.Write(value);
            }
        }

        /// <summary>
        /// Everything written so far (answers and the pushes to the page).
        /// </summary>
        public static string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        /// <summary>
        /// A request of the page through the bound object DynamicNative, answered to the second screen.
        /// </summary>
        public static string Dynamic(string key, string taskid, string param = "null")
        {
            new DynamicNative().Invoke(Request(key, taskid, param));
            return Answer(taskid);
        }

        /// <summary>
        /// A request of the page answered to the main page, as NativeMethod2 hands it to the executor.
        /// </summary>
        public static string Main(string key, string taskid, string param = "null")
        {
            RootFac.Root.GetService<IAction>().Executer3(Request(key, taskid, param));
            return Answer(taskid);
        }

        public static string Request(string key, string taskid, string param = "null")
        {
            return "{\"key\":\"" + key + "\",\"taskid\":\"" + taskid + "\",\"param\":" + param + "}";
        }

        /// <summary>
        /// Waits for a script line holding text (a push to the page).
        /// </summary>
        public static string Wait(string text, int timeout = 10000)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < deadline)
            {
                string all;
                lock (output)
                    all = output.ToString();
                var line = all.Substring(0, all.LastIndexOf('\n') + 1).Split('\n').FirstOrDefault(l => l.Contains(text));
                if (line != null)
                    return line.TrimEnd('\r');
                Thread.Sleep(50);
            }
            return null;
        }

        /// <summary>
        /// Waits for the script line that answers taskid and holds with (a service that reports more than once).
        /// </summary>
        public static string Answer(string taskid, int timeout, string with)
        {
            return Answer(taskid, timeout, l => l.Contains(with));
        }

        /// <summary>
        /// Waits for the script line that answers taskid (the first that accept takes, for a service that reports progress).
        /// </summary>
        public static string Answer(string taskid, int timeout = 10000, Func<string, bool> accept = null)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeout);
            while (DateTime.Now < deadline)
            {
                string text;
                lock (output)
                    text = output.ToString();
                // Whole lines only: the writer gets a script a character at a time.
                var line = text.Substring(0, text.LastIndexOf('\n') + 1).Split('\n').FirstOrDefault(l => l.Contains("\"taskid\":\"" + taskid + "\"") && (accept == null || accept(l)));
                if (line != null)
                    return line.TrimEnd('\r');
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
