/*
 * Wraps a reachability check for one URL as a Func<bool> that callers invoke themselves. The check
 * probes the URL through NetworkWrapper.GetCurrentNetworkStatusByPingtxt, and CancelCheck cancels
 * the instance's own token source.
 */
using log4net;
using System;
using System.Threading;
using FendaTec.Common;

namespace FendaTec.Bizlogic
{
    public class ServerHealth
    {
        private NetworkWrapper _netWrapper = new NetworkWrapper();
        public Func<bool> CheckFunc;
        CancellationTokenSource cts = new CancellationTokenSource();
        public ServerHealth(string url)
        {
            CheckFunc += () =>
            {
                return _netWrapper.GetCurrentNetworkStatusByPingtxt(url);
            };
        }
        public void CancelCheck()
        {
            cts.Cancel();
        }

    }
}
