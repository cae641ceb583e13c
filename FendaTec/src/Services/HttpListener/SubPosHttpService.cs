/*
 * Finds main cash registers on the local network. Fun reads the ARP table through cmd.exe and
 * keeps IPv4 addresses that share this machine's first two octets. It splits them into batches run
 * as separate tasks and collects every host whose getMainCashierInfo endpoint answers with Success
 * "1". HttpPost returns an empty string on any failure, so an unreachable host is simply skipped.
 * The hits come back as { list = [...] }, each with its REST and WebSocket base addresses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.HttpListener
{
    /// <summary>
    /// 查找主Pos的IP地址
    /// </summary>
    [ServiceMapper(Mapper = "findMainPosServer")]
    public class SubPosHttpService : ServiceSupplyLogic
    {
        /// <summary>
        /// Ping holds this static lock around each probe, so the probes from all batch tasks run
        /// one at a time.
        /// </summary>
        private static readonly object Lock = new object();
        [ServiceMethodExecuter]
        public ServiceResult Fun()
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                

                var process = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }
                };
                
                process.Start();
                process.StandardInput.WriteLine("arp -a");
                // Typing exit ends cmd, so its output stream closes and ReadToEnd below can
                // return.
                process.StandardInput.WriteLine("exit");
                string result = process.StandardOutput.ReadToEnd();
                string pattern = @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}";
                MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(result, pattern);
                string prefix = AppContext.Instance.Ip.Substring(0, AppContext.Instance.Ip.LastIndexOf('.'));
                prefix = prefix.Substring(0,prefix.LastIndexOf('.'));
                List<string> ipArray = new List<string>();
               
                foreach (Match match in matches)
                {
                    string value = match.Value;
                    if (value != AppContext.Instance.Ip &&  value.Contains(prefix)&& !value.Contains(".255"))
                        ipArray.Add(match.Value);
                    
                }
                
                // 分批请求，每批10
                int total = ipArray.Count;
                // The batch size is 10 below 100 addresses, otherwise ceil(total/10). For example,
                // 25 addresses give step 10 (three batches) and 250 give step 25, so from 100
                // upward there are at most ten batches. With no candidates, no task starts and the
                // list comes back empty.
                int step = StringHelper.ToInt((total < 100 ? 10 : Math.Ceiling(total / 10.0)).ToString(), 0);
                double times = Math.Ceiling((double)total / step);
                List<MainPosServerResponse> mainList = new List<MainPosServerResponse>();
                List<Task> taskList = new List<Task>();
                for (int i = 1; i <= times; i++)
                {
                    // newArr is declared inside the loop, so each task captures its own slice
                    // rather than a shared variable.
                    List<string> newArr = ipArray.Skip((i - 1) * step).Take(step).ToList();
                    taskList.Add(Task.Factory.StartNew(() =>
                    {
                        List<MainPosServerResponse> found = Ping(newArr);
                        lock (mainList)
                        {
                            mainList.AddRange(found);
                        }
                    }));
                }
                // Blocks until every batch has finished so mainList is complete; a faulted task
                // surfaces here as an AggregateException and reaches the catch.
                Task.WaitAll(taskList.ToArray());
                
                serviceResult.Data = new { list = mainList };
                serviceResult.IsSuccess = true;
                return serviceResult;
            }
            catch (Exception e)
            {
                LogHelper.Error("findMainPosServer err:",e);
                // Any failure, such as a local IP without dots or a failed cmd start, yields
                // IsSuccess false with no Data.
                serviceResult.IsSuccess = false;
                return serviceResult;
            }
        }

        /// <summary>
        /// Probes each address in turn with a 200 ms timeout. It returns those whose reply
        /// deserializes with Success "1"; an empty reply skips the address.
        /// </summary>
        private List<MainPosServerResponse> Ping(List<string> ipList)
        {
            List<MainPosServerResponse> mainList = new List<MainPosServerResponse>();            
            foreach (var item in ipList)
            {
                lock (Lock)
                {
                    try
                    {
                        string result = HttpPost($"http://{item}:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi/getMainCashierInfo", 200);
                        if (result != "")
                        {
                            var mainObj = JsonConvert.DeserializeObject<BaseResponse<object>>(result);
                            if (mainObj != null && mainObj.Success == "1")
                            {
                                mainList.Add(new MainPosServerResponse
                                {
                                    ip = item,
                                    host = $"http://{item}:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi",
                                    sockethost = $"ws://{item}:{RuntimeContext.Instance.MainPosSocketPort}"
                                });
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A reply that is not valid JSON throws in DeserializeObject, and the loop
                        // moves on to the next address.
                        continue;
                    }
                }
            }

            return mainList;
        }

        /// <summary>
        /// Sends an empty-bodied JSON POST and returns the reply read as UTF-8. It returns an empty
        /// string on any exception, including timeouts and non-success HTTP statuses, which
        /// GetResponse raises as WebException.
        /// </summary>
        private static string HttpPost(string requestUrl, int timeout = 30000)
        {
            string result = "";
            try
            {
                // A time-of-day tag such as ?tag=093015 is appended, so callers pass URLs without
                // a query string.
                requestUrl = requestUrl + "?tag=" + DateTime.Now.ToString("HHmmss");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                httpWebRequest.Method = "Post";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Timeout = timeout;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.ServicePoint.Expect100Continue = false;
                // Opening and closing the request stream sends a zero-length body before the
                // response is requested.
                httpWebRequest.GetRequestStream().Close();
                
                var httpResponse = httpWebRequest.GetResponse();
                var responseStream = httpResponse.GetResponseStream();
                if (responseStream != null)
                {
                    StreamReader sr = new StreamReader(responseStream, Encoding.UTF8);
                    result = sr.ReadToEnd();
                    sr.Close();
                }

                if (responseStream != null)
                {
                    responseStream.Close();
                }

                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }


        public class MainPosServerResponse
        {
            /// <summary>
            /// 地址Ip
            /// </summary>
            public string ip { get; set; }

            /// <summary>
            /// RESTful地址
            /// </summary>
            public string host { get; set; }

            /// <summary>
            /// webSocket地址
            /// </summary>
            public string sockethost { get; set; }
        }
    }

    
   
}
