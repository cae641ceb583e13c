/*
 * Probes the quality of the current network line in a background loop and debounces the result
 * before acting on it. Each pass pings RuntimeContext.Instance.CurrentNetworkLine and writes 1 to
 * CurrentStable when the line is good, or 0 when it is slow, failing or erroring, then compares
 * that with the committed CacheStable. A new value is committed only after PollingCount reaches
 * Countout consecutive disagreeing passes; a committed 0 switches the line, and listeners are
 * told. NetworkJudgeTask has two forms that share this logic: the logging one reports through the
 * engine callback, and the silent one through the NetworkChangeCallback event. All state lives in
 * the RuntimeContext singleton, so two loops running at once would share the same counters.
 */
using log4net;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Utils;

namespace FendaTec.Common
{
    /// <summary>
    /// NetworkEventArgs
    /// </summary>
    public class NetworkEventArgs : EventArgs
    {
        /// <summary>
        /// NetworkStatus
        /// </summary>
        public String NetworkStatus { get; set; }
    }

    /// <summary>
    /// 网络判断
    /// </summary>
    internal class NetworkJudge
    {
        /// <summary>
        ///  NetworkChangeCallback
        /// </summary>
        public event NetworkChangeCallbackDelegate NetworkChangeCallback
        {
            // Only the first handler is kept: while one is attached, further subscriptions are
            // silently dropped, so a second listener receives nothing until the first is removed.
            add
            {
                if (_Event == null)
                {
                    this._Event += value;
                }
            }
            remove { _Event -= value; }
        }
        /// <summary>
        /// Backing delegate for NetworkChangeCallback; it holds only what the first add supplied.
        /// </summary>
        NetworkChangeCallbackDelegate _Event;

        /// <summary>
        /// NetworkChangeCallbackDelegate
        /// </summary>
        /// <param name="status"></param>
        public delegate void NetworkChangeCallbackDelegate(String status);

        /// <summary>
        /// 网络状态判断 开始任务
        /// </summary>
        /// <param name="logger">log4net</param>
        /// <returns></returns>
        public Task NetworkJudgeTask(ILog logger)
        {

            // The task is created but not started, so the caller must call Start. The do-while
            // body runs at least once and then repeats only while NetworkJudging is true, which is
            // checked after each five-second sleep; clearing the flag therefore stops the loop
            // within one probe plus one sleep.
            return new Task(() =>
            {
                do
                {
                    try
                    {
                        using (Ping ping = new Ping())
                        {
                            // Ping.Send blocks for up to Timeout milliseconds, and a timeout comes
                            // back as a non-Success status rather than as an exception.
                            PingReply reply = ping.Send(RuntimeContext.Instance.CurrentNetworkLine, RuntimeContext.Instance.Timeout);
                            if (reply != null)
                            {
                                if (reply.Status == IPStatus.Success)
                                {
                                    // A reply that arrives but is slower than Latency counts as
                                    // unstable. For example, with Latency 100, a 150 ms round trip
                                    // sets 0 and an 80 ms round trip sets 1.
                                    if (reply.RoundtripTime > RuntimeContext.Instance.Latency)
                                    {
                                        RuntimeContext.Instance.CurrentStable = 0;
                                    }
                                    else
                                    {
                                        RuntimeContext.Instance.CurrentStable = 1;
                                    }
                                    // Details are logged only while the fresh result disagrees
                                    // with the committed state, which keeps the log quiet on a
                                    // steady line.
                                    if (RuntimeContext.Instance.CurrentStable != RuntimeContext.Instance.CacheStable)
                                    {
                                        logger.Info(String.Format("NetworkJudgeTask 地址：{0}，状态：{1}，时间：{2}，字节数：{3}，TTL:{4}", reply.Address, reply.Status, reply.RoundtripTime, reply.Buffer.Count(), reply.Options.Ttl));
                                    }
                                }
                                else
                                {
                                    // Each distinct failure status is logged once. CacheErrStable
                                    // keeps the last lower-cased status, so repeated TimedOut
                                    // replies log only the first.
                                    if (!RuntimeContext.Instance.CacheErrStable.ToLower().Equals(reply.Status.ToString().ToLower()))
                                    {
                                        RuntimeContext.Instance.CacheErrStable = reply.Status.ToString().ToLower();
                                        logger.Info(String.Format("NetworkJudgeTask 网络状态：{0}", reply.Status.ToString()));
                                    }
                                    RuntimeContext.Instance.CurrentStable = 0;
                                }
                            }
                            else
                            {
                                // A null reply, like an exception below, marks the line unstable
                                // and overwrites CacheErrStable with a marker, so the next real
                                // failure status is logged again.
                                RuntimeContext.Instance.CacheErrStable = "PingReply null";
                                logger.Error("NetworkJudgeTask PingReply null");
                                RuntimeContext.Instance.CurrentStable = 0;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        RuntimeContext.Instance.CacheErrStable = "NetworkJudgeTask err";
                        logger.Error("NetworkJudgeTask err", exception);
                        RuntimeContext.Instance.CurrentStable = 0;
                    }

                    // A pass whose result differs from CacheStable increments PollingCount, and
                    // one pass that agrees again resets it, so only consecutive disagreement can
                    // commit a change.
                    try
                    {
                        if (RuntimeContext.Instance.CurrentStable != RuntimeContext.Instance.CacheStable)
                        {
                            RuntimeContext.Instance.Fluctuating = true;
                            RuntimeContext.Instance.PollingCount++;
                        }
                        else if (RuntimeContext.Instance.Fluctuating)
                        {
                            RuntimeContext.Instance.PollingCount = 0;
                            RuntimeContext.Instance.Fluctuating = false;
                        }
                        // This is an exact equality check. With Countout 3 and CacheStable 1,
                        // three bad passes in a row take PollingCount to 1, 2 and 3 and commit 0
                        // here; a good pass after the second bad one resets the count to 0
                        // instead.
                        if (RuntimeContext.Instance.PollingCount == RuntimeContext.Instance.Countout)
                        {
                            RuntimeContext.Instance.PollingCount = 0;
                            RuntimeContext.Instance.CacheStable = RuntimeContext.Instance.CurrentStable;

                            //需要切换网络线路
                            if (RuntimeContext.Instance.CacheStable == 0)
                            {
                                // A committed 0 switches the line, so later pings go to whatever
                                // CurrentNetworkLine holds afterwards.
                                RuntimeContext.Instance.SwitchLine();
                            }
                            RuntimeContext.Instance.Fluctuating = false;
                            // Sends the committed status string, "1" or "0", through the
                            // CefCoreServices engine to the lineStatueCallBack callback.
                            CefCoreServices.Engine.ExecuteCallback<ResponseEntity>("lineStatueCallBack", new ResponseEntity() { code = ResponseCode.SUCCESS, data = RuntimeContext.Instance.CacheStable.ToString() });
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.Error("NetworkJudgeTask err", exception);
                    }
                    finally
                    {
                        // Runs in finally, so even a failing pass waits five seconds before the
                        // next probe.
                        Thread.Sleep(5000); //5秒探测一次
                    }
                }
                while (RuntimeContext.Instance.NetworkJudging);
            });
        }

        /// <summary>
        /// Uses the same probe and debounce as the logging overload, but logs nothing, swallows
        /// errors in the commit step and sends the committed status to the NetworkChangeCallback
        /// subscriber instead of the engine callback.
        /// </summary>
        public Task NetworkJudgeTask()
        {

            return new Task(() =>
            {
                do
                {
                    try
                    {
                        using (Ping ping = new Ping())
                        {
                            PingReply reply = ping.Send(RuntimeContext.Instance.CurrentNetworkLine, RuntimeContext.Instance.Timeout);
                            if (reply != null)
                            {
                                if (reply.Status == IPStatus.Success)
                                {
                                    if (reply.RoundtripTime > RuntimeContext.Instance.Latency)
                                    {
                                        RuntimeContext.Instance.CurrentStable = 0;
                                    }
                                    else
                                    {
                                        RuntimeContext.Instance.CurrentStable = 1;
                                    }
                                }
                                else
                                {
                                    if (!RuntimeContext.Instance.CacheErrStable.ToLower().Equals(reply.Status.ToString().ToLower()))
                                    {
                                        RuntimeContext.Instance.CacheErrStable = reply.Status.ToString().ToLower();
                                    }
                                    RuntimeContext.Instance.CurrentStable = 0;
                                }
                            }
                            else
                            {
                                RuntimeContext.Instance.CacheErrStable = "PingReply null";
                                RuntimeContext.Instance.CurrentStable = 0;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        RuntimeContext.Instance.CacheErrStable = "NetworkJudgeTask err";
                        RuntimeContext.Instance.CurrentStable = 0;
                    }

                    try
                    {
                        if (RuntimeContext.Instance.CurrentStable != RuntimeContext.Instance.CacheStable)
                        {
                            RuntimeContext.Instance.Fluctuating = true;
                            RuntimeContext.Instance.PollingCount++;
                        }
                        else if (RuntimeContext.Instance.Fluctuating)
                        {
                            RuntimeContext.Instance.PollingCount = 0;
                            RuntimeContext.Instance.Fluctuating = false;
                        }
                        if (RuntimeContext.Instance.PollingCount == RuntimeContext.Instance.Countout)
                        {
                            RuntimeContext.Instance.PollingCount = 0;
                            RuntimeContext.Instance.CacheStable = RuntimeContext.Instance.CurrentStable;

                            //需要切换网络线路
                            if (RuntimeContext.Instance.CacheStable == 0)
                            {
                                RuntimeContext.Instance.SwitchLine();
                            }
                            RuntimeContext.Instance.Fluctuating = false;
                            // The event is raised on the task's thread. With no subscriber,
                            // nothing is notified, but the commit and the line switch still
                            // happen.
                            _Event?.Invoke(RuntimeContext.Instance.CacheStable.ToString());
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Thread.Sleep(5000); //5秒探测一次
                    }
                }
                while (RuntimeContext.Instance.NetworkJudging);
            });
        }
    }
}
