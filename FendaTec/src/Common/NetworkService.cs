/*
 * Probes the network lines held in RuntimeContext.Instance.map and reports their availability as a
 * GetLineStatusResponse inside a ResponseEntity; it also stores a user-selected line.
 * GetLineStatus checks only the saved line when one is set, and otherwise delegates to
 * GetAllLineStatus. Both try an ICMP ping first (PingTest) and fall back to fetching a text file
 * over HTTP (PingTxt). Every result that carries data is published to
 * RuntimeContext.Instance.CurrentNetworkStatus and CurrentNetworkLine. SetLine persists the choice
 * through NetworkManager, updates the same shared state and pushes it to the front end through a
 * callback.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FendaTec.Bean;
using FendaTec.Core;
using FendaTec.Dao.Contexts;
using FendaTec.Utils;

namespace FendaTec.Common
{
    public class NetworkService
    {
        protected static log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// isAutoCheck only sets IsAutoCheck on the fixed-line path. When the call is delegated to
        /// GetAllLineStatus, the response keeps the constructor default "0".
        /// </summary>
        public static ResponseEntity GetLineStatus(bool isAutoCheck)
        {
            // Starts as Failed and is set to SUCCESS once data is filled in. A caller therefore
            // sees Failed with null data only when an exception was thrown.
            ResponseEntity response = new ResponseEntity { code = Config.ResponseCode.Failed };
            var rspData = new GetLineStatusResponse { CurrentLineNumber = "1", CurrentLineType = "0", IsAutoCheck = isAutoCheck ? "1" : "0", LineStatus = new List<LineStatusModel>() };
            try
            {
                NetworkManager networkManager = new NetworkManager();
                var networkEntity = networkManager.GetNetworkEntity();
                // lineid 0 (automatic) or a missing record falls through to probing every line.
                if (networkEntity != null && networkEntity.lineid > 0)    //设置了线路以后，要求用选定的线来检测。
                {
                    rspData.CurrentLineNumber = networkEntity.lineid.ToString();
                    rspData.CurrentLineType = "1";
                    var kvp = RuntimeContext.Instance.map.FirstOrDefault(t => t.Key == Convert.ToInt32(rspData.CurrentLineNumber));
                    // Without a LAN link the saved line is reported as down ("0") without any
                    // probe.
                    if (RuntimeContext.Instance.LanStatus)
                    {
                        var pingResponse = PingTest(kvp);
                        if (pingResponse.Status == "1")
                        {
                            rspData.LineStatus.Add(pingResponse);
                            response.data = rspData;
                            response.code = Config.ResponseCode.SUCCESS;
                        }
                        else //再试试远程txt方式
                        {
                            // The text-fetch result is added whatever its status, and the response
                            // is still SUCCESS. SUCCESS here means the check ran, not that the
                            // line is up.
                            var pingTxtResponse = PingTxt(kvp);
                            rspData.LineStatus.Add(pingTxtResponse);
                            response.data = rspData;
                            response.code = Config.ResponseCode.SUCCESS;
                        }
                    }
                    else
                    {
                        rspData.LineStatus.Add(new LineStatusModel { LineId = kvp.Key, Host = kvp.Value.HostNameOrAddress, Name = "线路" + kvp.Key, Status = "0", Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString() });
                        response.data = rspData;
                        response.code = Config.ResponseCode.SUCCESS;
                    }
                }
                else
                {
                    // GetAllLineStatus publishes in its own finally block; this method's finally
                    // block then publishes the same object again.
                    response = GetAllLineStatus(false);
                }
              
            }
            catch (Exception ex)
            {
                // On failure response.data stays null, and the finally block below then leaves the
                // last published status in place.
                logger.Error("GetLineStatus err", ex);
            }
            finally
            {
                //每次获取网络状态后，将状态带到运行状态类里面，便于openHandler处理。
                if (response.data is GetLineStatusResponse)
                {
                    // The published object is the same instance as response.data, so the rewrite
                    // below is also visible to the caller.
                    RuntimeContext.Instance.CurrentNetworkStatus = response.data as GetLineStatusResponse;
                    if(RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber == "0")
                    {
                        RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber = "1";
                    }
                    RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.map.FirstOrDefault(t => t.Key == Convert.ToInt32(RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber)).Value.HostNameOrAddress;
                }
            }

            return response;
        }
        /// <summary>
        /// With isFirst true no probe runs, and every line's status is simply the LAN flag ("1"
        /// when LanStatus is true). With isFirst false and a LAN link, two probe rounds run.
        /// </summary>
        public static ResponseEntity GetAllLineStatus(bool isFirst)
        {
            ResponseEntity response = new ResponseEntity { code = Config.ResponseCode.Failed };
            var rspData = new GetLineStatusResponse { CurrentLineNumber = "1", CurrentLineType = "0", LineStatus = new List<LineStatusModel>() };
            try
            {
                
                bool isPing = true;
                NetworkManager networkManager = new NetworkManager();
                var networkEntity = networkManager.GetNetworkEntity();
                if (networkEntity != null)
                {
                    rspData.CurrentLineNumber = networkEntity.lineid.ToString();
                    // lineid 0 marks automatic mode ("0"). CurrentLineNumber may stay "0" here
                    // until a reachable line is auto-selected or the finally block maps it to "1".
                    rspData.CurrentLineType = networkEntity.lineid == 0 ? "0" : "1";
                }
                if (!isFirst && RuntimeContext.Instance.LanStatus)    //能走到这说明本身有LAN链接，如果ping通，则机器sch不会死（类似前N定时检测）。
                {
                    var responsePingList = new List<LineStatusModel>();
                    var taskList = new List<Task>();
                    // Runs one task per line, so the round takes about as long as the slowest
                    // probe. The lock is needed because List<T> is not safe for concurrent Add.
                    foreach (var item in RuntimeContext.Instance.map)
                    {
                        taskList.Add(Task.Factory.StartNew(() =>
                        {
                            var pingResult = PingTest(item);
                            lock (responsePingList)
                            {
                                responsePingList.Add(pingResult);
                            }
                        }));
                    }
                    // Blocks until every probe finishes, so the count below sees all results.
                    Task.WaitAll(taskList.ToArray());
                    // If at least one line answered ping, only the ping results are reported.
                    // Lines that failed ping are not retried by text fetch.
                    if (responsePingList.Count(t => t.Status == "1") > 0)
                    {
                        if (rspData.CurrentLineType == "0")  
                        {
                            //自动选择一个线路
                            rspData.CurrentLineNumber = responsePingList.Where(t => t.Status == "1").OrderBy(t => t.LineId).FirstOrDefault().LineId.ToString();
                        }
                        // Sorted by LineId because the tasks complete in arbitrary order.
                        rspData.LineStatus = responsePingList.OrderBy(t => t.LineId).ToList();
                        response.data = rspData;
                        response.code = Config.ResponseCode.SUCCESS;
                        return response;
                    }

                    //如果都ping不通，有可能是ping被禁用，所以再试远程txt方式ping
                    var responsePingTxtList = new List<LineStatusModel>();
                    // Second round, same pattern as the ping round but using the HTTP text fetch,
                    // for hosts that drop ping.
                    var taskPingTxtList = new List<Task>();
                    foreach (var item in RuntimeContext.Instance.map)
                    {
                        taskPingTxtList.Add(Task.Factory.StartNew(() =>
                        {
                            var pingTxtResult = PingTxt(item);
                            lock (responsePingTxtList)
                            {
                                responsePingTxtList.Add(pingTxtResult);
                            }
                        }));
                    }
                    Task.WaitAll(taskPingTxtList.ToArray());
                    if (responsePingTxtList.Count(t => t.Status == "1") > 0)
                    {
                        if (rspData.CurrentLineType == "0") 
                        {
                            //自动选择一个线路
                            rspData.CurrentLineNumber = responsePingTxtList.Where(t => t.Status == "1").OrderBy(t => t.LineId).FirstOrDefault().LineId.ToString();
                        }
                        rspData.LineStatus = responsePingTxtList.OrderBy(t => t.LineId).ToList();
                        response.data = rspData;
                        response.code = Config.ResponseCode.SUCCESS;
                        return response;
                    }

                    //不通，不处理。
                    isPing = false;
                }
                // Reached when isFirst is true, when the LAN is down, or when both rounds found
                // nothing. Every line then gets the same status: "0" after two failed rounds or
                // without LAN, "1" only when the probes were skipped because of isFirst.
                rspData.LineStatus = new List<LineStatusModel>();
                foreach (var item in RuntimeContext.Instance.map)
                {

                    rspData.LineStatus.Add(new LineStatusModel { LineId = item.Key, Host = item.Value.HostNameOrAddress, Name = "线路" + item.Key, Status = RuntimeContext.Instance.LanStatus && isPing ? "1" : "0", Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString() });
                }

                response.data = rspData;
                // SUCCESS even when every line is reported down; callers must read each Status.
                response.code = Config.ResponseCode.SUCCESS;
                return response;
            }
            catch (Exception ex)
            {
                logger.Error("GetLineStatus err", ex);
            }
            finally
            {
                //每次获取网络状态后，将状态带到运行状态类里面，便于openHandler处理。
                if (response.data is GetLineStatusResponse)
                {
                    RuntimeContext.Instance.CurrentNetworkStatus = response.data as GetLineStatusResponse;
                    if (RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber == "0")
                    {
                        RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber = "1";
                    }
                    RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.map.FirstOrDefault(t => t.Key == Convert.ToInt32(RuntimeContext.Instance.CurrentNetworkStatus.CurrentLineNumber)).Value.HostNameOrAddress;
                }
            }

            // Reached only after an exception, returning Failed with null data, which leaves the
            // published status untouched.
            return response;
        }
        /// <summary>
        /// SetLineRequest:线号：当前选择的线路id。0表示自动线路。
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ResponseEntity SetLine(string json)
        {
            // There is no try/catch in this method, so a malformed json or a failing save
            // propagates to the caller.
            var request = JsonConvert.DeserializeObject<SetLineRequest>(json);
            ResponseEntity response = new ResponseEntity { code = Config.ResponseCode.Failed };
            NetworkManager networkManager = new NetworkManager();
            var networkEntity = networkManager.GetNetworkEntity();
            if (networkEntity == null)   //没有记录时，要先创建这条记录
            {
                // equipmentid and createtime are set only when the record is first created; later
                // calls change only lineid and updatetime.
                networkEntity = new NetworkEntity { lineid = request.SelectedLine, createtime = DateTime.Now, updatetime = DateTime.Now, equipmentid = EnvironmenCache.Instance.DeviceUniqueCode };
            }
            else  //已有记录，修改线路即可
            {
                networkEntity.lineid = request.SelectedLine;
                networkEntity.updatetime = DateTime.Now;
            }
            // The choice is saved before the runtime state is touched, so it persists even if the
            // steps below throw.
            networkManager.Save(networkEntity);
            // The front end receives the status through the callback; the caller's returned
            // response carries only the success code, with no data.
            ResponseEntity responseBack = new ResponseEntity { code = Config.ResponseCode.SUCCESS };
            // Reuses the last probe result, so the line statuses may be stale; without one an
            // empty status is used.
            var callBackStatus = RuntimeContext.Instance.CurrentNetworkStatus ?? new GetLineStatusResponse { CurrentLineNumber = "1", CurrentLineType = "0", LineStatus = new List<LineStatusModel>() };  //取运行时的网络状态值，而不用重新获取网络状态值，因为不知道那个耗费时间
            // When a published status exists, this mutates that shared object in place, because ??
            // returns the same reference.
            callBackStatus.CurrentLineNumber = request.SelectedLine.ToString();
            callBackStatus.CurrentLineType = request.SelectedLine == 0 ? "0" : "1";
            if (request.SelectedLine == 0)
            {
                // For example, with statuses 1 down, 2 up and 3 up, the current line becomes "2".
                var chooseLineNo = callBackStatus.LineStatus.Where(t => t.Status == "1").OrderBy(t => t.LineId).FirstOrDefault();
                if (chooseLineNo != null) //选择自动时，要设定最小线路号为当前线
                {
                    callBackStatus.CurrentLineNumber = chooseLineNo.LineId.ToString();
                }
                else
                {
                    // With an empty LineStatus list line 1 is used, as for automatic mode elsewhere.
                    callBackStatus.CurrentLineNumber = callBackStatus.LineStatus.OrderBy(t => t.LineId).FirstOrDefault()?.LineId.ToString() ?? "1";
                }
            }
            responseBack.data = callBackStatus;
            RuntimeContext.Instance.CurrentNetworkStatus = callBackStatus;  //此时的数据是已经固定好的所在线路值。
            // Resolves the chosen line to its host, so later traffic targets the selected line.
            RuntimeContext.Instance.CurrentNetworkLine = RuntimeContext.Instance.map.FirstOrDefault(t => t.Key == Convert.ToInt32(callBackStatus.CurrentLineNumber)).Value.HostNameOrAddress;
            //回调通知前端
            CefCoreServices.Engine.ExecuteCallback("getLineStatusCallBack", responseBack);
            response.code = Config.ResponseCode.SUCCESS;
            return response;
        }
        /// <summary>
        /// Each call builds its own NetworkWrapper, so the parallel tasks share no wrapper
        /// instance. Updatetime records the time before the probe runs.
        /// </summary>
        private static LineStatusModel PingTest(KeyValuePair<int, PingStruct> kvp)
        {
            var wrap = new NetworkWrapper();
            var responseLineEntity = new LineStatusModel { LineId = kvp.Key, Host = kvp.Value.HostNameOrAddress, Name = "线路" + kvp.Key, Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString() };
            responseLineEntity.Status = wrap.GetCurrentNetworkStatusByPing(kvp.Value.HostNameOrAddress) ? "1" : "0";
            return responseLineEntity;
        }
        private static LineStatusModel PingTxt(KeyValuePair<int, PingStruct> kvp)
        {
            var responseLineEntity = new LineStatusModel { LineId = kvp.Key, Host = kvp.Value.HostNameOrAddress, Name = "线路" + kvp.Key, Updatetime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString() };
            responseLineEntity.Status = Bizlogic.InternetHelper.PingTxt("http://" + kvp.Value.HostNameOrAddress) ? "1" : "0";
            return responseLineEntity;
        }
    }
}
