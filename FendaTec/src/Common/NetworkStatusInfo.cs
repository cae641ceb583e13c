/*
 * Polls connectivity once a second and exposes it as a string status that raises
 * NetworkChanageHandler only when it changes. NetworkInfoJudge first asks
 * InternetHelper.InternetGetConnectedState: if that returns false the status becomes "-1";
 * otherwise the current line is pinged and the status set to "1" on Success or "0" on any other
 * reply status.
 */
using System;
using System.Threading.Tasks;
using FendaTec.Bizlogic;

namespace FendaTec.Common
{
    /// <summary>
    /// 网络状态改变执行事件
    /// </summary>
    public class NetworkStatusInfo
    {
        /// <summary>
        /// 委托
        /// </summary>
        public delegate void NetworkEventHandler(Object sender, NetworkEventArgs e);

        public EventHandler<NetworkEventArgs> NetworkChanageHandler;

        /// <summary>
        /// Starts empty, so the first status assigned always differs from it and raises a change.
        /// </summary>
        private String _networkStatus = String.Empty;

        /// <summary>
        /// 网络状态
        /// </summary>
        public String NetworkStatus
        {
            get
            {
                return _networkStatus;
            }
            set
            {
                // Equal values are ignored, so a steady network fires no events. Handlers run on
                // whichever thread sets the value, which here is the polling task.
                if (_networkStatus != value)
                {
                    _networkStatus = value;
                    this.OnNetworkChanaged(new NetworkEventArgs { NetworkStatus = value });
                }
            }
        }

        public void OnNetworkChanaged(NetworkEventArgs e)
        {
            NetworkChanageHandler?.Invoke(this, e);
        }

        public Task NetworkInfoJudge()
        {
            // The task is returned unstarted and loops forever with no stop flag. A null reply
            // leaves the status as it was, and any exception is swallowed before the one-second
            // sleep.
            return new Task(() =>
            {
                while (true)
                {
                    try
                    {
                        if (InternetHelper.InternetGetConnectedState(0, 0))
                        {
                            using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                            {
                                System.Net.NetworkInformation.PingReply reply = ping.Send(RuntimeContext.Instance.CurrentNetworkLine, RuntimeContext.Instance.Timeout);
                                if (reply != null)
                                {
                                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                                    {
                                        this.NetworkStatus = "1";
                                    }
                                    else
                                    {
                                        this.NetworkStatus = "0";
                                    }
                                }
                            }
                        }
                        else
                            this.NetworkStatus = "-1";
                    }

                    catch
                    {
                    }
                    //每隔1秒检测一次
                    System.Threading.Thread.Sleep(1000);
                }
            });
        }
    }
}
