using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Threading;
using FendaTec.Bizlogic;

namespace FendaTec.Common
{
    public class PingStruct
    {
        #region 成员变量
        public string Name { get; set; }
        public string HostNameOrAddress { get; set; }
        public Ping PingSender { get; set; }
        public PingReply Reply { get; set; }
        public int Timeout { get; set; }
        public bool Isable { get; set;}
        public Task<PingReply> TasksID { get; set; }

        #endregion
    }


    //内网联通状态逻辑  省内网线路间的切换
    //联网状态逻辑   外网之间互相切换   可用外网全部不能联通状态为不正常
    //恒定输出状态码
    public class NetworkWrapper
    {


       
        public bool LoopPingCurrentLineCancel { get; set; } = false;

        public NetworkWrapper()
        {
                  
        }

        public void PingOneLine(string HostNameOrAddress)
        {
            using (Ping pingSender = new Ping())
            {
            }

        }
  

        //切换线路并返回切换状态true:切换成功，false:切换失败
        public   bool SwitchLine()
        {
            foreach (KeyValuePair<int, PingStruct> entry in RuntimeContext.Instance.map)
            {
                // The current line is skipped. The switch goes to the first other line for which
                // PingTxt returns false, in dictionary enumeration order.
                if (entry.Value.HostNameOrAddress != RuntimeContext.Instance.CurrentNetworkLine)
                    if (!InternetHelper.PingTxt("http://" + entry.Value.HostNameOrAddress))
                    {
                       System.Console.WriteLine("切换线路{0}为{1}", RuntimeContext.Instance.CurrentNetworkLine,  entry.Value.HostNameOrAddress);
                       RuntimeContext.Instance.CurrentNetworkLine = entry.Value.HostNameOrAddress;
                        return true;
                    }
            }
            return false;
        }


       
        //异步ping方法测试
        public   void ProcessAllPing(Dictionary<int, PingStruct> map)
        {
            PingOptions options = new PingOptions(64, true);

            // This sends an empty payload.
            string data = "";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

            // Each line is pinged one after another and blocks on its result. The total time is
            // roughly the sum of the timeouts.
            foreach (KeyValuePair<int, PingStruct> entry in map)
            {
                try 
                {
                    using (Ping pingSender = new Ping())
                    {
                        var task = SendPingAsync(pingSender, entry.Value.HostNameOrAddress, entry.Value.Timeout, buffer, options);
                        entry.Value.TasksID = task;
                        task.Start();//开始ping

                        //进行等待
                        entry.Value.TasksID.Wait();
                        entry.Value.Reply = entry.Value.TasksID.Result;

                        // Isable follows the reply status here, and the catch block sets it to false.
                        entry.Value.Isable = entry.Value.Reply.Status == IPStatus.Success;
                    }
                }
                catch(Exception e)
                {
                    System.Console.WriteLine(e.Message);
                    entry.Value.Isable = false;
                }
               
      
            }
        }


        /// <summary>
        /// Returns 1 when the LAN is up and at least one line pings, 0 when the LAN is up but no
        /// line pings, and -1 when there is no LAN connection.
        /// </summary>
        public int GetCurrentInternetStatus()
        {
            if (InternetHelper.IsConnected)
            {
                if (new NetworkWrapper().PingInternet(RuntimeContext.Instance.map))
                {
                    return 1;//在线状态
                }
                else
                {
                    return 0;//联通互联网失败
                }
            }
            else//局域网未连接
            {
                return -1;
            }
        }


        public  bool PingInternet(Dictionary<int, PingStruct> map)
        {
            ProcessAllPing(map);

            // Counts the lines not marked Isable. Example: 3 lines with 2 failing leaves 1, which
            // returns true. An empty map returns false.
            int avaliableNum = map.Count;
            foreach (KeyValuePair<int, PingStruct> entry in map)
            {
                if (entry.Value.Isable == false)
                {
                    avaliableNum--;
                }
            }
            if (avaliableNum > 0)
                return true;

            return false;
        }


        public  Task<PingReply> SendPingAsync(Ping pingSender, string hostNameOrAddress, int timeout, byte[] buffer, PingOptions options)
        {
            // The task is returned cold, and the caller must Start it. Send can throw, for example
            // on a bad host, and that surfaces from Wait as an AggregateException.
            Task<PingReply> pingReply = new Task<PingReply>(()=>  pingSender.Send(hostNameOrAddress, timeout, buffer, options));
            return pingReply;
        }


        #region 异步ping方法 
        //异步ping,SendAsync方法，当进入SendAsync时直接进入下面的流程，直接返回，然后调用ping，回调方法会处理异步事件的返回
        //另有同一个Ping对象，SendAsyncCancel方法取消所有同步请求,pingSender.SendAsyncCancel();

        //异步ping方案：
        //方案一：使用任务链的方式执行
        public  void SelectPing2(Dictionary<int, PingStruct> map)
        {
            foreach (KeyValuePair<int, PingStruct> entry in map)
            {
                // These Ping objects are never disposed. LoopPing never returns, so each map entry
                // runs it on its own task.
                Ping pingSender = new Ping();

                Task.Run(() => LoopPing(ref pingSender, entry.Value.HostNameOrAddress,
                    (s, e) =>
                    {

                            if (e.Cancelled)
                        {
                            System.Console.WriteLine("Ping canceled.");
 
                            // Let the main thread resume.
                            ((AutoResetEvent)e.UserState).Set();
                        }

                        // If an error occurred, display the exception to the user.
                        if (e.Error != null)
                        {
                            System.Console.WriteLine("Ping failed:");
                            System.Console.WriteLine(e.Error.ToString());

                            // Let the main thread resume.
                            ((AutoResetEvent)e.UserState).Set();
                        }

                        
                         // This sets Isable from the new reply when the ping completed.
                         if (!e.Cancelled && e.Error == null)
                            {
                                entry.Value.Isable = e.Reply.Status == IPStatus.Success;
                            }
                    }
                    , 5000));

            }
        }


        public  void LoopPing(ref Ping pingSender, string hostNameOrAddress, PingCompletedEventHandler pingCompletedEventHandler, int sleepTime)
        {


            string hostNameOrAddress2 = hostNameOrAddress;
            AutoResetEvent waiter = new AutoResetEvent(false);
            //创建事件，此次初始定义为non-signaled，不可用 ，在异步ping中用于捕获异常

            pingSender.PingCompleted += pingCompletedEventHandler;
            pingSender.PingCompleted += (s, e) => waiter.Set();

            // Set options for transmission:
            // The data can go through 64 gateways or routers
            // before it is destroyed, and the data packet
            // cannot be fragmented.
            PingOptions options = new PingOptions(64, true);

            Console.WriteLine("Time to live: {0}", options.Ttl);
            Console.WriteLine("Don't fragment: {0}", options.DontFragment);

            // Create a buffer of 32 bytes of data to be transmitted.
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

            // Wait 12 seconds for a reply.
            int timeout = 12000;

            int pingsSent = 0;
            // This loop never exits. Sending again on a Ping whose earlier SendAsync is still
            // pending throws InvalidOperationException, so each send waits for its completion.
            while (true)//这里可以换成条件判断
            {
                // Send the ping asynchronously.
                // Use the waiter as the user token.
                // When the callback completes, it can wake up this thread.
                Thread.Sleep(sleepTime);
                waiter.Reset();
                pingSender.SendAsync(hostNameOrAddress2, timeout, buffer, options, waiter);
                waiter.WaitOne();
                pingsSent++;
            }
        }


        //当前联通线路的持续Ping
        public  void LoopPingCurrentLine(PingCompletedEventHandler pingCompletedEventHandler)
        {
            using (Ping pingSender2 = new Ping())
            {
                pingSender2.PingCompleted += pingCompletedEventHandler;

                AutoResetEvent waiter2 = new AutoResetEvent(false);
                // Set options for transmission:
                // The data can go through 64 gateways or routers
                // before it is destroyed, and the data packet
                // cannot be fragmented. 
                PingOptions options2 = new PingOptions(64, true);

                // Create a buffer of 32 bytes of data to be transmitted.
                string data2 = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer2 = System.Text.Encoding.ASCII.GetBytes(data2);

                // The timeout is in milliseconds, so a reply slower than 120 ms counts as a
                // timeout.
                int timeout2 = 120;
                // This loop is polled every 30 seconds, so setting LoopPingCurrentLineCancel takes
                // effect only after the current sleep ends.
                while(this.LoopPingCurrentLineCancel == false)
                {
                     Thread.Sleep (1000 * 30);
                     // The handler is passed as the user token, so inside the callback e.UserState
                     // is the handler and not an AutoResetEvent.
                     pingSender2.SendAsync(RuntimeContext.Instance.CurrentNetworkLine, timeout2, buffer2, options2, pingCompletedEventHandler); 
                }
                  
            }


        }
        #endregion



        #region 其它网络状态检查方法

        //获取当前局域网连接状态
        public bool GetLanStatus()
        {
            return InternetHelper.IsConnected;
        }

        //获取当前网络状态
        public  bool GetCurrentNetworkStatusByPingtxt(string urlHead)
        {
            return InternetHelper.PingTxt(urlHead);
        }

        public bool GetCNDStatus()
        {

            // Any exception from pinging gives false.
            try
            {
                bool result = PingInternet(RuntimeContext.Instance.map);
                return result;
            }
            catch (Exception)
            {
                return false;
            } 
            
        }
        #endregion
    }
}
