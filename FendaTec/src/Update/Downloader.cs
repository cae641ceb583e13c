/*
 * Downloads a resource into memory by starting an asynchronous WebClient download and blocking the
 * calling thread until it completes, forwarding progress to Handler along the way. Every call to
 * DownloadData replaces the client property with a fresh client from CreateWebClient. A failed
 * download is rethrown, and a payload whose first four bytes match neither of two fixed values is
 * passed through Decompress.
 */
using System;
using System.Net;
using System.Threading;
using System.Diagnostics;



namespace FendaTec.Update
{
    class Downloader : IDownloader
    {
        public Action<int, long, long> Handler
        {
            get;
            set;
        }

        public WebClient client { get; set; }
        public byte[] DownloadData(Uri address)
        {
            byte[] data = null;
            Exception error = null;

            client = CreateWebClient();

            client.DownloadProgressChanged += (s, e) =>
            {
                if (Handler != null)
                    Handler(e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
            };

            // The completed handler is the only code that sets the event, so WaitOne makes the
            // async call blocking and data and error are read only after the handler has written
            // them.
            using (AutoResetEvent wHander = new AutoResetEvent(false))
            {

                client.DownloadDataCompleted += (s, e) =>
                {
                    if (e.Error == null)
                    {
                        data = e.Result;
                    }
                    else
                    {
                        error = e.Error;
                    }
                    wHander.Set();
                };
                client.DownloadDataAsync(address);
                wHander.WaitOne();
            }

            // A failure inside the completion callback reaches callers as an exception on their
            // own thread rather than as a null result.
            if (error != null)
                throw error;

            // Length > 3 guarantees four bytes for ToInt32. A payload whose leading Int32 equals
            // either constant is returned unchanged, and null or shorter data also passes through
            // untouched.
            if (data != null && data.Length > 3 && BitConverter.ToInt32(data, 0) != 0x6D783F3C && BitConverter.ToInt32(data, 0) != 0x3CBFBBEF)
            {
                Trace.TraceInformation("正在执行解压缩");
                data = data.Decompress();
            }

            return data;
        }



        public string ProxyAddress { get; set; }

        public NetworkCredential NetworkCredential { get; set; }

        public WebClient CreateWebClient()
        {
            WebClientWrapper web = new WebClientWrapper();

            web.Headers.Clear();
            web.Headers.Add(HttpRequestHeader.UserAgent, "EvvoZa");
            web.Headers.Add(HttpRequestHeader.IfNoneMatch, "DisableCache");
            web.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            web.Headers.Add(HttpRequestHeader.Pragma, "no-cache");

            // With a proxy, the credentials go to the proxy. Without one, they go to the client
            // itself with default credentials turned off. With neither, WebClient's defaults stay
            // in place.
            if (!string.IsNullOrEmpty(ProxyAddress))
            {
                Trace.TraceInformation("使用代理服务器" + ProxyAddress);
                web.Proxy = new WebProxy(ProxyAddress);
                if (NetworkCredential != null)
                    web.Proxy.Credentials = NetworkCredential;
            }
            else
            {
                if (NetworkCredential != null)
                {
                    Trace.TraceInformation("未使用代理");
                    web.UseDefaultCredentials = false;
                    web.Credentials = NetworkCredential;
                }
            }

            return web;
        }
    }
}
