/*
 * Probes the configured network lines and keeps RuntimeContext's network state in step with the
 * result. GetAllLineStatus reads the saved line choice and pings every host in HostList in
 * parallel, falling back to an HTTP check when no ping succeeds, then builds a
 * GetLineStatusResponse. Its finally block caches that response and derives the current line's
 * status and host. On a main POS it also opens or closes the WebSocket server when the status
 * changes. GetMainPosLineStatus is a single-line probe of a main POS address that leaves the cache
 * untouched.
 */
using log4net;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaTec.Dao.DbManagers;
using System;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;
using System.Net.NetworkInformation;
using System.Reflection;
using FendaTec.Actions;
using FendaTec.Services.BasicCommodityData.Restaurant;
using FendaTec.Services.HttpListener;
using FendaTec.Services.LoginExpand;

namespace FendaTec.Services.Network
{
    public class NetworkService
    {
        protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static ServiceResult GetAllLineStatus()
        {
            ServiceResult serviceResult = new ServiceResult
            {
                IsSuccess = false
            };

            // These defaults, line "1" with type "0", stand when no network entity is stored or
            // the check throws.
            var response = new GetLineStatusResponse
            {
                CurrentLineNumber = "1",
                CurrentLineType = "0",
                LineStatus = new List<LineStatusModel>()
            };

            try
            {
                var lanStatus = true;
                var managerDao = new NetworkManager();
                var networks = managerDao.GetNetworkEntity();
                if (networks != null)
                {
                    response.CurrentLineNumber = networks.lineid.ToString();
                    // A lineid of 0 gives type "0", which lets the code below switch to the first
                    // reachable line; any other lineid gives type "1" and keeps the stored line.
                    response.CurrentLineType = networks.lineid == 0 ? "0" : "1";
                }

                // With LanStatus false no probe runs and every line is listed as down below.
                if (RuntimeContext.Instance.LanStatus)
                {
                    var responsePingList = new List<LineStatusModel>();
                    var taskArr = new List<Task>();
                    foreach (var kvp in RuntimeContext.Instance.HostList)
                    {
                        // One task per host; the shared list is locked because List<T> is not safe
                        // for concurrent Add.
                        taskArr.Add(Task.Factory.StartNew(() => { var lineStatus = PingTest(kvp); lock (responsePingList) { responsePingList.Add(lineStatus); } }));
                    }

                    // Each ping times out after 5000 ms, and WaitAll blocks until every host has
                    // answered or timed out.
                    Task.WaitAll(taskArr.ToArray());
                    if (responsePingList.Where(t => t.Status == "1").Count() > 0)
                    {
                        //主pos自动切换到可用线路
                        if (response.CurrentLineType == "0")
                        {
                            // LineId is a string, so ordering is by text: with lines "2" and "10"
                            // both up, "10" sorts first and is chosen.
                            var defaultSelectzu = responsePingList.Where(t => t.Status == "1").OrderBy(t => t.LineId).FirstOrDefault();
                            response.CurrentLineNumber = defaultSelectzu.LineId.ToString();
                        }
                        // The reported lines are sorted the same way, by LineId as text.
                        response.LineStatus = responsePingList.OrderBy(t => t.LineId).ToList();
                        serviceResult.Data = response;
                        serviceResult.IsSuccess = true;
                        return serviceResult;
                    }
                    else
                    {
                        // The hosts are retried with the HTTP-based InternetHelper.PingTxt only
                        // when no host answered ICMP.
                        var responsePingTxtList = new List<LineStatusModel>();
                        var taskArrs = new List<Task>();
                        foreach (var kvp in RuntimeContext.Instance.HostList)
                        {
                            taskArrs.Add(Task.Factory.StartNew(() => { var lineStatus = PingTxt(kvp); lock (responsePingTxtList) { responsePingTxtList.Add(lineStatus); } }));
                        }

                        Task.WaitAll(taskArrs.ToArray());
                        if (responsePingTxtList.Where(t => t.Status == "1").Count() > 0)
                        {
                            //主pos自动切换到可用线路
                            if (response.CurrentLineType == "0")
                            {
                                var defaultSelectzu = responsePingTxtList.Where(t => t.Status == "1").OrderBy(t => t.LineId).FirstOrDefault();
                                response.CurrentLineNumber = defaultSelectzu.LineId.ToString();
                            }
                            response.LineStatus = responsePingTxtList.OrderBy(t => t.LineId).ToList();
                            serviceResult.Data = response;
                            serviceResult.IsSuccess = true;
                            return serviceResult;
                        }
                        // Neither probe found a reachable line, so the fallback list below marks
                        // them down.
                        lanStatus = false;
                    }
                }
                // This is reached when LanStatus is false or both probes failed, and each entry
                // gets "1" only when both flags are true. In the first case LanStatus is false and
                // in the second lanStatus is false, so entries come out as "-1".
                response.LineStatus = new List<LineStatusModel>();
                foreach (var kvp in RuntimeContext.Instance.HostList)
                {
                    response.LineStatus.Add(new LineStatusModel
                    {
                        LineId = kvp.Key.ToString(),
                        Host = kvp.Value,
                        Name = "线路" + kvp.Key,
                        Status = RuntimeContext.Instance.LanStatus && lanStatus ? "1" : "-1",
                        Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString()
                    });
                }
                serviceResult.Data = response;
                serviceResult.IsSuccess = true;
                return serviceResult;

            }
            catch (Exception err)
            {
                // The exception is logged and control falls through to the final return with
                // IsSuccess still false.
                logger.Error("GetLineStatus err", err);
            }
            finally
            {
                // The finally block runs on every path, including the early returns. Data is the
                // same response object being returned, so the edits below also change what the
                // caller receives; after an exception, the partly filled default response is
                // cached instead.
                RuntimeContext.Instance.CurrentNetworkStatus = serviceResult.Data as GetLineStatusResponse ?? response;
                // A stored lineid of 0 leaves CurrentLineNumber at "0" when no line was
                // auto-selected; the cache maps it to line "1".
                if (RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber == "0")
                {
                    RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber = "1";
                }
                var oldNetworkStatus = RuntimeContext.Instance.NetworkStatus;
                // NetworkStatus becomes the current line's status, or "-1" when that line is not
                // in the list, as with an empty HostList.
                RuntimeContext.Instance.NetworkStatus = RuntimeContext.Instance.CurrentNetworkStatus.LineStatus.FirstOrDefault(t=>t.LineId== RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber)?.Status ?? "-1";
                // The current host is looked up by line number; a missing key yields the default
                // pair, whose Value is null.
                RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.HostList.FirstOrDefault(t=>t.Key== Convert.ToInt32(RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber)).Value;
                // Side effects fire only on a change. On a main POS, a change to "1" opens the
                // WebSocket server and reloads the restaurant table config, and a change to "-1"
                // closes the server.
                if(RuntimeContext.Instance.NetworkStatus!= oldNetworkStatus)
                {
                    if (RuntimeContext.Instance.NetworkStatus=="1" && RuntimeContext.Instance.IsMainPos)
                    {
                        WebSocketServerHost.Open();
                        new LoadingRestaurantTableConfig().Func();
                    }
                    if(RuntimeContext.Instance.NetworkStatus=="-1" && RuntimeContext.Instance.IsMainPos)
                    {
                        WebSocketServerHost.Close();
                    }
                }

            }
            // Only reached after a caught exception.
            return serviceResult;
        }

        /// <summary>
        /// Reports one line "1" of type "1" whose status comes from an ICMP ping of mainPosIp. The
        /// host shown is the cached CurrentNetworkLine, not mainPosIp, and RuntimeContext is not
        /// written.
        /// </summary>
        public static ServiceResult GetMainPosLineStatus(string mainPosIp)
        {
            ServiceResult serviceResult = new ServiceResult
            {
                IsSuccess = false
            };

            var response = new GetLineStatusResponse
            {
                CurrentLineNumber = "1",
                CurrentLineType = "1",
                LineStatus = new List<LineStatusModel>()
            };

            try
            {
                var lanStatus = true;

                // With LanStatus false the ping is skipped and the line is reported as "-1".
                if (RuntimeContext.Instance.LanStatus)
                {
                    lanStatus = PingTest(mainPosIp);
                }
                
                response.LineStatus.Add(new LineStatusModel
                {
                    LineId = "1",
                    Host = RuntimeContext.Instance.CurrentNetworkLine,
                    Name = "线路1",
                    Status = RuntimeContext.Instance.LanStatus && lanStatus ? "1" : "-1",
                    Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString()
                });
                serviceResult.Data = response;
                serviceResult.IsSuccess = true;
                return serviceResult;

            }
            catch (Exception err)
            {
                logger.Error("GetLineStatus err", err);
            }

            return serviceResult;
        }

        /// <summary>
        /// Builds one line entry from a HostList pair, using the key as LineId and in the name, and
        /// pinging the host value with the overload below.
        /// </summary>
        private static LineStatusModel PingTest(KeyValuePair<int, string> kvp)
        {
            return new LineStatusModel
            {
                LineId = kvp.Key.ToString(),
                Host = kvp.Value,
                Name = "线路" + kvp.Key,
                Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString(),
                Status = PingTest(kvp.Value) ? "1" : "-1"
            };
        }
        /// <summary>
        /// Returns true only for an ICMP reply with Success status within 5000 ms; any exception,
        /// such as an unresolvable host, counts as unreachable.
        /// </summary>
        private static bool PingTest(string url)
        {
            try
            {
                using (var ping = new Ping())
                {
                    PingReply reply = ping.Send(url, 5000);
                    if (reply != null)
                    {
                        return reply.Status == IPStatus.Success;
                    }
                    return false;
                }

            }
            catch
            {
                return false;
            }
        }
        private static LineStatusModel PingTxt(KeyValuePair<int, string> kvp)
        {
            return new LineStatusModel
            {
                LineId = kvp.Key.ToString(),
                Host = kvp.Value,
                Name = "线路" + kvp.Key,
                Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString(),
                Status = InternetHelper.PingTxt("http://" + kvp.Value) ? "1" : "-1"
            };
        }
    }
    /// <summary>
    /// The Data of line status results. CurrentLineNumber holds a LineId string; CurrentLineType is
    /// "0" for a stored lineid of 0 and "1" otherwise.
    /// </summary>
    public class GetLineStatusResponse
    {
        [JsonProperty("currentLineNumber")]
        public string CurrentLineNumber { get; set; }
        [JsonProperty("currentLineType")]
        public string CurrentLineType { get; set; }

        [JsonProperty("lineStatus")]
        public List<LineStatusModel> LineStatus { get; set; } 
    }
    public class LineStatusModel
    {
        [JsonProperty("lineId")]
        public string LineId { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Status is "1" for reachable and "-1" for unreachable in every entry built above.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        
        /// <summary>
        /// Holds DateTime.Now converted by DateUtils.ConvertDataTimeToLong, as a string.
        /// </summary>
        [JsonProperty("updatetime")]
        public string Updatetime { get; set; }
    }
    public class SetLineRequest
    {
        /// <summary>
        /// 从1开始计
        /// </summary>
        [JsonProperty("selectedLine")]
        public int SelectedLine { get; set; }
    }
}
