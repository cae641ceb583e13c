/*
 * Keeps a TCP connection to a KDS device and pushes order summaries to it as JSON. SetDevice
 * builds the endpoint and socket. OpenDevice connects, makes sure the shared heartbeat timer
 * exists, waits for a "pong" reply and then resends the last payload, or a fresh one built from
 * the database. The 2-second timer, held in RuntimeContext, pings the device, reconnects after
 * repeated misses, and after repeated failed reconnects tells the front end and disables the
 * device. The socket field is shared by caller threads, timer ticks and the reader task.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using FendaTec.Common;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;
using FendaTec.Dao.DbContexts;
using FendaTec.Device.Controller;
using FendaTec.Models;
using Newtonsoft.Json;
using FendaTec.Services;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Timers;

namespace FendaTec.Device
{
    class KdsProvider : BarcodeScaleBasic, IKdsProvider
    {
        public DeviceDllServices _Device;
        public DeviceInstance _DeviceInfo;
        /// <summary>
        /// Replaced on every SetDevice and reconnect, and set to null by both close methods, so
        /// each user checks it first.
        /// </summary>
        public Socket _sock;//用来发送信息的socket
        /// <summary>
        /// Built in SetDevice and reused by every OpenDevice, including heartbeat reconnects.
        /// </summary>
        public IPEndPoint _ed;

        //错误次数，到这次数之后，报出错误信息
        private int errorNum;

        //偏移量，kds显示多倍的 如果有一次不连接还可以连接上
        private int kdsNum;

        // Held by the heartbeat tick, so a tick that fires while another is still reconnecting
        // is skipped.
        private readonly object _tickLock = new object();

        /// <summary>
        /// 创建监听线程
        /// </summary>
        public  Task BuildReciver()
        {
            // Background reader that traces whatever the display sends on the socket it was
            // started for. Receive errors are swallowed, so the loop ends when that socket is
            // closed, Connected turns false or the display closes the connection.
            Socket sock = _sock;
            return Task.Factory.StartNew(() =>
            {
                while (sock != null && sock.Connected == true)
                {
                    try
                    {
                        byte[] buff = new byte[1024];
                        // A zero-byte read means the peer shut down its side, which ends the loop.
                        if (sock.Receive(buff, 0, buff.Length, SocketFlags.None) == 0)
                            break;
                        Trace.TraceInformation(Encoding.UTF8.GetString(buff));
                    }
                    catch (Exception e)
                    {
                    }
                }
                // Runs once after the loop finishes, not between reads.
                Thread.Sleep(200);
            });
        }

        public bool SendMessage(string json)
       {
            if (_sock != null && _sock.Connected == true)
           {

                // Heartbeats are not stored, so KDSJson keeps the last real payload for OpenDevice
                // to resend after a reconnect.
                if (json != "ping")
                {
                    RuntimeContext.Instance.KDSJson = json;
                }
                // The count is in UTF-8 bytes, not characters. Two Chinese characters, for
                // example, make 6 bytes.
                int length = Encoding.UTF8.GetBytes(json).Length;
               if (_sock.Send(Encoding.UTF8.GetBytes(json), length, SocketFlags.None) > 0)
               {
                   return true;
               }
           }
           return false;
       }

        /// <summary>
        /// Uses the same connected check as SendMessage but leaves KDSJson unchanged.
        /// </summary>
        public bool Print(byte[] order)
        {
            return _sock != null && _sock.Connected && _sock.Send(order) > 0;
        }

        public bool SetDevice(DeviceInstance deviceInstance)
       {
           try
           {
               _DeviceInfo = deviceInstance;
               // A malformed address or port throws here and lands in the catch, which drops the
               // socket and clears KDSIsOpen.
               _ed = new IPEndPoint(IPAddress.Parse(_DeviceInfo.ipaddress), Convert.ToInt32(_DeviceInfo.portnum));
               // Set before connecting. Each heartbeat tick reads it and stops the timer once it
               // is false.
               RuntimeContext.Instance.KDSIsOpen = true;
               // An existing socket is reused only while it is connected; Disconnect(true) keeps
               // it usable for the next Connect. A socket left unconnected by an earlier failed
               // attempt is closed and replaced by a new one below.
               if (_sock != null)
               {
                   if (_sock.Connected)
                   {
                       _sock.Disconnect(true);
                       return OpenDevice();
                   }
                   _sock.Close();
               }
               _sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
               return OpenDevice();
           }
           catch (Exception ex)
           {
               _sock?.Close();
               _sock = null;
               GC.Collect();
               LogHelper.Error("socket 创建失败");
               RuntimeContext.Instance.KDSIsOpen = false;
               return false;
           }
       }

        /// <summary>
        /// Connects, starts the heartbeat, does a ping/pong handshake, then starts the reader (started
        /// before the handshake, it could take the "pong"). It returns true only on an exact "pong"
        /// reply, and false on any exception.
        /// </summary>
        public bool OpenDevice()
        {
            try
            {
                // Blocks until the device accepts or refuses. A refusal throws and returns false
                // through the catches.
                _sock.Connect(_ed); //连接KDS

                // SendPing creates the timer only when RuntimeContext has none, so repeated opens
                // and reconnects reuse a single heartbeat.
                Task.Factory.StartNew(() =>
                {
                    SendPing();//发送KDS是否在线的ping的定时器
                });//开启定时任务

                if (_sock != null && _sock.Connected == true)
                {
                    string pinfo = "ping";
                    SendMessage(pinfo);
                    //接受pong
                    var buffer = new byte[1024];
                    // Blocks until the device answers. The whole reply must equal "pong", so extra
                    // or split bytes fail the handshake.
                    var length = _sock.Receive(buffer);
                    BuildReciver();  //创建监听线程
                    var revString = Encoding.Default.GetString(buffer, 0, length);
                    if (revString == "pong")
                    {
                        // An empty KDSJson means nothing has been sent yet, so a summary is built
                        // from the database. Otherwise the last payload is resent as it is.
                        if (string.IsNullOrEmpty(RuntimeContext.Instance.KDSJson))
                        {
                            string json = GetKdsEntity();
                            RuntimeContext.Instance.KDSJson = json;
                            SendMessage(json);
                        }
                        else
                        {
                            SendMessage(RuntimeContext.Instance.KDSJson);
                        }
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (SocketException e)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Also stops the heartbeat, so no later tick tries to reconnect, whether or not the
        /// socket is connected at the time.
        /// </summary>
        public void CloseDevice()
        {
            // When _sock is already null, nothing runs here, including the timer shutdown.
            if (_sock != null)
           {
                _sock.Close();
                _sock = null;
                CloseRuntimeKDStimer();
                GC.Collect();
            }
        }

        //心跳检测调用的关闭远程连接
        public void HeartBeatCloseDevice()
        {
            // Unlike CloseDevice, this leaves the timer running. It acts only on a connected
            // socket, so an unconnected one stays in place for the caller to replace.
            if (_sock != null && _sock.Connected == true)
            {
                _sock.Close();
                _sock = null;
                GC.Collect();
            }
        }




        #region 循环监听KDS 当滞回次数超过阀值时 向前台发送消息，并且清楚这个设备信息
        /// <summary>
        /// 发送KDS是否在线的ping 的定时器
        /// </summary>
        public void SendPing()
        {
            // RuntimeContext holds a single timer, so only the first caller creates and starts it.
            if (RuntimeContext.Instance.CheckKDStimer == null)
            {
                RuntimeContext.Instance.CheckKDStimer = new System.Timers.Timer();
                GetKDSTimerStart();
            }
        }
        /// <summary>
        /// 心跳定时器
        /// </summary>
        public void GetKDSTimerStart()
        {
            // Fires every 2000 ms and repeats until CloseRuntimeKDStimer disables it.
            RuntimeContext.Instance.CheckKDStimer.Interval = 2000;
            RuntimeContext.Instance.CheckKDStimer.Enabled = true;
            RuntimeContext.Instance.CheckKDStimer.Elapsed += new System.Timers.ElapsedEventHandler(ChecKDSimer_Elapsed);
            RuntimeContext.Instance.CheckKDStimer.AutoReset = true;
        }
        /// <summary>
        /// 定时器，查询kds是否在线，不在线时断开重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChecKDSimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //如果KDS已关闭 则关闭发送ping的定时器
            if (RuntimeContext.Instance.KDSIsOpen == false)
            {
                // Once SetDevice has failed, or the flag is otherwise cleared, the first tick
                // after that shuts the heartbeat down.
                CloseRuntimeKDStimer();
                return;
            }
            if (!Monitor.TryEnter(_tickLock))
                return;
            try
            {
                kdsNum++;//每发送一次ping  偏移量加1
                // While pings keep failing, kdsNum goes 1, 2, 3 and then 4 on the fourth tick,
                // which triggers a reconnect. A retry is therefore tried roughly every four ticks.
                if (kdsNum > 3)//3次不成功 则尝试重连 
                {
                    // Sleeping while the lock is held makes overlapping ticks return early rather
                    // than queue up.
                    Thread.Sleep(2000);//休息2秒
                    errorNum++;  //错误计数器+1
                    //如果kds断开 则重开kds 如果能先狗则发送上次发送成功的 未关闭的菜品信息
                    HeartBeatCloseDevice();
                    _sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // The result is ignored. Success is judged afterwards by _sock.Connected.
                    OpenDevice();
                    kdsNum = 0;
                    // errorNum counts reconnects since the last ping that went out. Reconnects 1
                    // to 3 just retry, and a fourth that still leaves no connection gives up
                    // through SendMsg.
                    if (errorNum > 3)  //接连发送失败 前台提醒 关闭这个kds的设备实例
                    {
                        if (_sock == null || _sock.Connected == false)
                        {
                            SendMsg();
                        }
                    }
                }
                // A ping that goes out resets both counters. A failed send leaves them to grow on
                // the next tick.
                if (_sock != null && _sock.Connected == true)
                {
                    string pinfo = "ping";
                    bool b = SendMessage(pinfo);
                    if (b)
                    {
                        kdsNum = 0;
                        errorNum = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception counts as one more missed ping.
                kdsNum++;
            }
            finally
            {
                // Reached only after TryEnter succeeded, because the early return sits before the
                // try.
                Monitor.Exit(_tickLock);
            }
        }

        /// <summary>
        /// 关闭kds的ping定时器
        /// </summary>
        private void CloseRuntimeKDStimer()
        {
            if (RuntimeContext.Instance.CheckKDStimer != null)
            {

                RuntimeContext.Instance.CheckKDStimer.Enabled = false;
                RuntimeContext.Instance.CheckKDStimer.AutoReset = false;
                // Clearing the shared reference lets the next OpenDevice create and start a new
                // timer.
                RuntimeContext.Instance.CheckKDStimer = null;
            }
        }
        #region 处理kds连接失败后的动作 向前台发送消息，并且清楚这个设备信息
        /// <summary>
        /// kds没有可用连接 向前台发送消息 关闭这个设备实例
        /// </summary>
        private void SendMsg()
        {
            // Connection and timer are stopped first, so no tick can reconnect while the device is
            // being disabled.
            HeartBeatCloseDevice();  //关闭kds和远程的连接
            CloseRuntimeKDStimer();  //关闭发送ping的定时器
            //向前台发送kds连接失败消息
            PushFrontMessageService pushFrontMessageService = new PushFrontMessageService();
            pushFrontMessageService.Func(new { method = "pushkds", desc = "叫号链接不成功" });
            //关闭这个kds实例
            object _obj;
            // The serialize/deserialize round trip turns the anonymous object into a Newtonsoft
            // JSON object with etybh and used = "0", which is the form InitOrDisableDevice
            // receives.
            _obj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new { etybh = _DeviceInfo.guid, used = "0" }));
            InitDevicesService idsvc = new InitDevicesService();
            idsvc.InitOrDisableDevice(_obj);
        }
        #endregion


        #endregion

        #region 发送单据到KDS系统

        /// <summary>
        /// 发送菜品KDS信息
        /// </summary>
        /// <returns></returns>
        private string GetKdsEntity()
        {
            // Every stored entry is split by status: "1" goes to running and any other value goes
            // to produced.
            KdsContext kdsContext = new KdsContext();
            List<KdsEntity> kdsEntities = kdsContext.QuerySendAll();
            if (kdsEntities != null && kdsEntities.Count > 0)
            {
                sendmodel tab = new sendmodel();
                List<sendmodel> runningModels = new List<sendmodel>();
                List<sendmodel> producedModels = new List<sendmodel>();
                foreach (var kds in kdsEntities)
                {
                    if (kds.status == "1")  //未制作的kds
                    {
                        sendmodel runningModel = new sendmodel();
                        // Later non-empty fields overwrite earlier ones, so dayseq wins over
                        // orderbrand, which wins over tablenum. For example, tablenum "A3" with
                        // dayseq "12" gives num "12".
                        if (!string.IsNullOrEmpty((kds.tablenum)))
                        {
                            runningModel.num = kds.tablenum;
                        }
                        if (!string.IsNullOrEmpty((kds.orderbrand)))
                        {
                            runningModel.num = kds.orderbrand;
                        }
                        if (!string.IsNullOrEmpty(kds.dayseq))
                        {
                            runningModel.num = kds.dayseq;
                        }
                        runningModel.type = kds.ordertype;

                        runningModels.Add(runningModel);
                    }
                    else
                    {
                        sendmodel producedModel = new sendmodel();
                        if (!string.IsNullOrEmpty((kds.tablenum)))
                        {
                            producedModel.num = kds.tablenum;
                        }
                        if (!string.IsNullOrEmpty((kds.orderbrand)))
                        {
                            producedModel.num = kds.orderbrand;
                        }
                        if (!string.IsNullOrEmpty(kds.dayseq))
                        {
                            producedModel.num = kds.dayseq;
                        }
                        producedModel.type = kds.ordertype;
                        producedModels.Add(producedModel);
                    }
                }
                // tab is always an empty sendmodel, sent next to the two lists.
                return JsonConvert.SerializeObject(new { tab = tab, running = runningModels, produced = producedModels });
            }
            else
            {
               // With no stored entries the payload is an empty string.
               return "";
            }
        }
        #endregion
    }

    /// <summary>
    /// One entry in the display payload. Both properties default to "", so they serialize as empty
    /// strings rather than null.
    /// </summary>
    public class sendmodel
    {
        public string num { get; set; } = "";
        public string type { get; set; } = "";
    }
}
