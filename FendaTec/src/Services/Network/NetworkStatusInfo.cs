/*
 * Polls local connectivity every three seconds and raises the global network event whenever it
 * changes. On reconnect it sends the stored line statuses, or queries all lines again when none is
 * up. On disconnect it sends a copy with every line set to "-1". LanStatus is the only memory
 * between polls, so one event is raised per change.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Entity;

namespace FendaTec.Services.Network
{
    public class NetworkStatusInfo
    {
        /// <summary>
        /// Returns an unstarted task; the caller must Start it, and its loop never exits.
        /// </summary>
        public Task GetLoacalLanStatusTask()
        {
            return new Task(() =>
            {
                while (true)
                {
                    bool lanConnected = InternetHelper.InternetGetConnectedState(0, 0);
                    // LanStatus is updated even when no event follows because CurrentNetworkStatus
                    // is null, so that change is not announced on a later poll.
                    if (RuntimeContext.Instance.LanStatus != lanConnected)
                    {
                        RuntimeContext.Instance.LanStatus = lanConnected;

                        ServiceResult networkStatus = new ServiceResult { IsSuccess = true };
                        if (lanConnected)
                        {
                            //这个时候线路状态还是不明确的
                            //需要发送一次查询线路链接状态的订阅来更新状态
                            if (RuntimeContext.Instance.CurrentNetworkStatus != null)
                            {
                                networkStatus.Data = RuntimeContext.Instance.CurrentNetworkStatus;

                                // When no line reports "1", the whole result, IsSuccess included,
                                // is replaced by a fresh query from NetworkService.
                                if (RuntimeContext.Instance.CurrentNetworkStatus.LineStatus.Count(t => t.Status == "1") == 0)
                                {
                                    networkStatus = NetworkService.GetAllLineStatus();
                                }

                                GlobalContext.Instance.OnNetworkEvent(networkStatus);
                            }
                        }
                        else
                        {
                            if (RuntimeContext.Instance.CurrentNetworkStatus != null)
                            {
                                // The JSON round trip makes a deep copy, so marking lines offline
                                // leaves the stored CurrentNetworkStatus unchanged.
                                var offlineStatus = JsonConvert.DeserializeObject<GetLineStatusResponse>(JsonConvert.SerializeObject(RuntimeContext.Instance.CurrentNetworkStatus));
                                offlineStatus.LineStatus.ForEach(t => t.Status = "-1");
                                networkStatus.Data = offlineStatus;

                                GlobalContext.Instance.OnNetworkEvent(networkStatus);
                            }
                        }
                    }

                    Thread.Sleep(3 * 1000);
                }
            });
        }
    }
}
