/*
 * Keeps one WebSocket connection to a push server for the logged-in device and routes each
 * incoming message to handlers by its type. Open builds the URL from user and device data, and
 * Init wires the error, close, message and open callbacks. OnOpen starts a 5-second ping loop,
 * while a watchdog started in the constructor reconnects when nothing has arrived for 15 seconds.
 * Every received frame refreshes Timer, the state the watchdog reads. DisPatch offers a message to
 * the reducer, then to a switch on its type; most types go through ExtraProcess, which forwards
 * each message id to SendMasterFunc once and acknowledges it on the socket.
 */
using log4net.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using WebSocketSharp;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Services.ChangeDutyExpand;
using FendaTec.Services.Common;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;

namespace FendaTec.Bizlogic
{
    public class WebSocketHost : RootFac
    {
        /// <summary>
        /// Lazily created shared instance; the constructor is also public, and every constructed
        /// instance starts its own watchdog task.
        /// </summary>
        private static readonly Lazy<WebSocketHost> lazy = new Lazy<WebSocketHost>(() => { return new WebSocketHost(); });

        public static WebSocketHost Instance { get { return lazy.Value; } }

        /// <summary>
        /// 消息缺省计数，避免无限循环
        /// </summary>
        public ConcurrentDictionary<string, int> MsgBag = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Consulted before the type switch in DisPatch; the constructor sets its callback to
        /// ExtraProcess with the default type-0 acknowledgement.
        /// </summary>
        public Reducer _reducer;

        /// <summary>
        /// 通知界面信息
        /// </summary>
        public Action<string> NotifyMsg;

        /// <summary>
        /// ping监听结果
        /// </summary>
        private Action PingListenerFunc;

        /// <summary>
        /// Time of the last received frame; DateTime.MinValue disarms the watchdog until the next
        /// frame arrives.
        /// </summary>
        private DateTime Timer = DateTime.MinValue;

        /// <summary>
        /// Environment name to server base URL, used only when no host is configured.
        /// </summary>
        private Dictionary<string, string> wsHostDic;

        private bool initStatus;

        // ws服务实例
        public WebSocket WS;   // 移到过来，方便访问关闭2020-5-25 14:52:39

        // 需要front provider 统一发出去
        public Func<string, int, int> NoticeFrontFunc;

        // PLATFROM-002
        private const string platformtype = "PLATFROM-002";

        private const string appcode = "YOUR_APP_CODE";

        private const string appsign = "YOUR_APP_SIGN";

        // 01
        private const string devicetype = "01";

        /// <summary>
        /// Created on the first open only, so later reconnects reuse the one ping loop instead of
        /// starting another.
        /// </summary>
        private CancellationTokenSource cts;

        // 2021-3-5 16:40:18重连方法防抖
        private System.Timers.Timer _dbc;

        public WebSocketHost()
        {
            wsHostDic = new Dictionary<string, string>
            {
                { "dev", "ws://wsv5dev.pospush-test.example/websocket/"},
                {"sit", "ws://wsv5sit.pospush-test.example/websocket/"},
                {"pre", "ws://wsv5pre.pospush-test.example/websocket/"},
                {"uat", "ws://wsv5uat.pospush-test.example/websocket/"},
                {"sim", "ws://wsv5sim.pospush-test.example/websocket/"},
                {"pet", "ws://wsv5pet.pospush-test.example/websocket/"},
                {"vip", "ws://wsv5vip.pospush.example/websocket/"},
                {"pro", "ws://wsv5.pospush.example/websocket/"},
                {"fat", "ws://wsv5fat.pospush-test.example/websocket/" },
                {"gray", "ws://wsv5gray.pospush.example/websocket/" },
            };
            // UI notices such as "StartMaintain" or "StartLoadCommodity" are routed to
            // NotifyService.
            NotifyMsg = m => this.Call<NotifyService>(m);
            // Runs forever on a pool task: every 3 s it checks the age of the last frame, and past
            // 15 s, about three missed 5 s pings, it acts. Example: the last frame is at 10:00:00;
            // the first check after 10:00:15 closes and reconnects.
            PingListenerFunc = () =>
            {
                while (true)
                {
                    Thread.Sleep(3000);
                    if (Timer != DateTime.MinValue)
                    {
                        if (WS != null)
                        {
                            if (DateTime.Now.Subtract(Timer).TotalMilliseconds > 15000)
                            {
                                LogHelper.Info("storage connect");
                                // Disarmed first so the following 3 s checks do not fire again
                                // before a new frame arrives.
                                Timer = DateTime.MinValue;
                                WS.Close();
                                // Close() without arguments ends in the 1005 branch of OnClose,
                                // which does not reconnect, so the watchdog reconnects here
                                // itself.
                                ReConnect();  // 展示指示条再改为自动
                            }
                        }
                    }
                }
            };

            _reducer = new Reducer();
            _reducer.Func = msg => { ExtraProcess(msg); };

            // Started once per instance, before any socket exists; it does nothing while WS is
            // null or Timer is disarmed.
            Task.Factory.StartNew(PingListenerFunc);
        }

        public bool InitStatus => initStatus;

        /// <summary>
        /// 把处理的订单数据发送到主进程处理
        /// 必须 先检查有无订阅这个事件！！！！
        /// </summary>
        public event Func<string, int, int> SendMasterFunc;

        /// <summary>
        /// 把处理的订单数据发送到主进程处理
        /// 必须 先检查有无订阅这个事件！！！！
        /// </summary>
        public event Func<string, int, int> SendSlaveFunc;

        /// <summary>
        /// 平台接口的日志上报
        /// </summary>
        public event Action<string> UploadLogsFunc;

        public event Action<string> ChangeDutyFunc;  // change_duty

        public event Action<string, bool> LoadCommodityFunc;

        public event Action<string> PushStockFunc;

        public event Action<string, bool> PushActivityFunc;

        // 初始化ws服务
        private void Init()
        {
            // 错误监听
            WS.OnError += (s, e) =>
            {
                // Errors are only logged; recovery relies on OnClose or the watchdog.
                LogHelper.Info($"ws error=>msg:{e.Message}");
            };

            // 连接关闭监听
            WS.OnClose += (s, e) =>
            {
                LogHelper.Info($"ws close=>code:{e.Code},reason:{e.Reason}");
                Trace.TraceInformation($"ws close=>code:{e.Code},reason:{e.Reason}");
                // Code 1000 and every other code except 1005 take the same path: ReConn, which
                // does nothing when no user is logged in.
                switch (e.Code)
                {
                    case 1000:
                        ReConn();
                        break;

                    case 1005: // 客户端调用close，也会得到此回调
                        break;

                    default:
                        ReConn();
                        break;
                }
            };

            WS.OnMessage += (s, e) =>
            {
                // Every frame, pongs and pings included, counts as a sign of life for the
                // watchdog.
                Timer = System.DateTime.Now;
                if (e.IsText)
                {
                    if (e.Data.Equals("pong"))
                    {
                        Trace.TraceInformation(e.Data);
                    }
                    else
                    {
                        LogHelper.Info("【消息推送】: " + e.Data);
                        // 先判断是否要分发出去
                        dynamic r = JsonConvert.DeserializeObject<dynamic>(e.Data);  // dynamic
                        // The type comes from msgtype, or from messageservicecode when msgtype is
                        // missing or empty, so both message shapes reach the same switch.
                        string msgtype = r.msgtype;
                        if (string.IsNullOrEmpty(msgtype))
                        {
                            msgtype = r.messageservicecode;
                        }
                        // Two string arguments bind to the private DisPatch(string, string)
                        // overload, not the public object one.
                        DisPatch(msgtype, e.Data);
                    }
                }
                else if (e.IsBinary)
                {
                    LogHelper.Info($"【消息推送】: {e.RawData}");
                }
                else if (e.IsPing)
                {
                }
            };

            WS.OnOpen += (s, e) =>
            {
                // 2021-3-3 09:48:09 开启定时ping
                if (cts == null)
                {
                    cts = new System.Threading.CancellationTokenSource();
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        while (true)
                        {
                            // Sends "ping" every 5 s while the socket reports Open; a cancelled
                            // token throws and so ends the task.
                            System.Threading.Thread.Sleep(5000);
                            if (cts.Token.IsCancellationRequested)
                            {
                                cts.Token.ThrowIfCancellationRequested();
                            }

                            // The field is read once so a concurrent Close() setting WS to null
                            // cannot change the socket between the state check and the send.
                            var ws = WS;
                            if (ws != null && ws.ReadyState == WebSocketState.Open)
                            {
                                try
                                {
                                    ws.Send("ping");
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.Error("ws ping err", ex);
                                }
                            }
                        }
                    }, cts.Token);
                }

                LogHelper.Info("ws open");
            };
        }

        public void Open()
        {
            // 检查登陆状态
            UserEntity cur = LoginUserManager.Instance.UserEntity;

            // Without a logged-in user no socket is created and any existing one is left as it is.
            if (cur == null)
            {
                LogHelper.Info("current user is null,cant open ws");
                return;
            }

            string shopcode = cur.shopcode;
            string branchcode = cur.branchcode;

            string userId = cur.userid;
            // Example: shop S1, branch B2 and device code D give "S1_B2_D_1".
            string deviceNo = cur.shopcode + "_" + cur.branchcode + "_" + EnvironmentCache.Instance.DeviceUniqueCode + "_1";   // 2020-5-22 11:44:17 修改

            if (WS != null)
            {
                WS.Close();
            }

            // A configured WsHost wins; otherwise the environment name must be a key of wsHostDic,
            // or the indexer throws KeyNotFoundException.
            string wsHost = string.IsNullOrEmpty(AppContext.Instance.WsHost) ? wsHostDic[AppContext.Instance.Environment] : AppContext.Instance.WsHost;
            // Path order: platform type, app code, app sign, shop, branch, user, device type "01",
            // then the device number.
            WS = new WebSocket($"{wsHost}PLATFROM-002/YOUR_APP_CODE/YOUR_APP_SIGN/" + shopcode + "/" + branchcode + "/" + userId + "/" + "01" + "/" + deviceNo);

            // Handlers go onto the new socket before Connect so the open event and the first
            // messages reach them.
            Init();
            // Ping frames then also raise OnMessage, which refreshes Timer.
            WS.EmitOnPing = true;
            WS.Connect();
        }

        public void Close()
        {
            WS?.Close();
            // With WS null, the ping loop, the watchdog and ReConnect all skip their work.
            WS = null;
        }

        /// <summary>
        /// 初始化WS，并连接
        /// </summary>
        private void ReConn()
        {
            // Reconnecting stops once the user has logged out.
            if (!LoginUserManager.Instance.Login)
            {
                return;
            }
            ReConnect();
        }

        /// <summary>
        /// 连接出错，做重连操作
        /// </summary>
        public void ReConnect()
        {
            try
            {
                if (WS != null)
                {
                    WS.Close();    // 确保关闭
                    // The connect runs 5 s later on a timer thread and reads WS at that moment;
                    // repeated failures inside that window end in one connect.
                    Debounce(new Action(() =>
                    {
                        WS.Connect(); // 再次连接
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ws reconnect err", ex);
            }
        }

        /// <summary>
        /// 防抖
        /// </summary>
        public void Debounce(Action action, int ms = 5000)
        {
            // Only the action given when the timer is created runs; later calls inside the window
            // just restart the countdown. Example with 5000 ms: calls at 0 s, 2 s and 4 s run the
            // first action once, at 9 s.
            lock (this)
            {
                if (_dbc == null)
                {
                    _dbc = new System.Timers.Timer(ms);
                    _dbc.AutoReset = false;
                    _dbc.Elapsed += (object o, ElapsedEventArgs e) =>
                    {
                        // The timer is cleared before the action runs, so a Debounce call made by
                        // the action creates a new timer.
                        _dbc.Stop();
                        _dbc.Close();
                        _dbc = null;
                        action?.Invoke();
                    };
                }
                _dbc.Stop();
                _dbc.Start();
            }
        }

        /// <summary>
        /// 分发判断，看是否需要重新分发成其他消息类型
        /// </summary>
        /// <param name="msg" value="msgtype"></param>
        public void DisPatch(object msg, string msgtype = "pushfront")
        {
            // Serializes any object to JSON and dispatches it under msgtype, "pushfront" unless
            // given.
            DisPatch(msgtype, JsonConvert.SerializeObject(msg));
        }

        /// <summary>
        /// 消息分发
        /// </summary>
        /// <param name="type">消息类型</param>
        /// <param name="msg">具体数据体</param>
        private void DisPatch(string type, string msg)
        {
            // 生成去重消息id
            int sendid = new Random().Next(100000);
            // 策略模式
            if (_reducer.Payload(type, msg))
            {
                // A true result means the reducer handled the message, so the switch and the final
                // master send are both skipped.
                return;
            }
            // Cases ending in return stop here; cases ending in break go on to the final
            // SendMasterFunc block below, which skips ids that ExtraProcess has already stored.
            switch (type)
            {
                // These two types are dropped with no acknowledgement and no forwarding.
                case "meituan":
                    return;

                case "eleMsg":    // 饿了么
                    return;

                case "act":
                case "mtsPushDeviceMessage":    // 美团消息也按这个推送
                    {
                        // The slave gets its own random id; since the case breaks, the same
                        // message can also reach the master below.
                        SendSlaveFunc?.Invoke(msg, new Random().Next(100000));
                    }
                    break;

                case "devicelog":
                case "ver":
                    {
                        UploadLogsFunc?.Invoke(msg);
                    }
                    break;

                case "changeduty":
                    {
                        ChangeDutyFunc?.Invoke(msg);
                    }
                    break;

                case "MSGCODE-102":
                    {
                        ExtraProcess(msg);
                        //2021年8月12日 加载商品走控制配置 改为push 消息体
                        if (RuntimeContext.Instance.PosDataPushType == "0" || RuntimeContext.Instance.PosDataPushType == "1")
                        {
                            RuntimeContext.Instance.PosDataPushTypeCount++;
                            this.Call<PushFrontMessageService>(new { front = "modfiybasicdata", msg = $"{RuntimeContext.Instance.PosDataPushTypeCount}" });
                        }
                        else
                        {
                            NotifyMsg("StartLoadCommodity");
                            LoadCommodityFunc?.Invoke(msg, true);
                            NotifyMsg("EndLoadCommodity");
                        }
                    }
                    break;

                case "MSGCODE-171":    //变更部分商品信息
                    {
                        // Pattern used by most cases: ExtraProcess forwards the message once and
                        // replies with the bare id, the handler runs, then ExtraProcess(msg, 1)
                        // sends the status-04 reply without forwarding again, since the id is
                        // already in MsgBag.
                        ExtraProcess(msg);
                        NotifyMsg("StartLoadCommodity");
                        LoadCommodityFunc?.Invoke(msg, true);
                        NotifyMsg("EndLoadCommodity");
                        ExtraProcess(msg, 1);
                    }
                    break;

                case "MSGCODE-154":      //变更商品库存
                    {
                        ExtraProcess(msg);
                        PushStockFunc?.Invoke(msg);
                        ExtraProcess(msg, 1);
                    }
                    break;

                case "MSGCODE-169":      // 平台活动修改
                    {
                        ExtraProcess(msg);
                        if (RuntimeContext.Instance.PosDataPushType == "0" || RuntimeContext.Instance.PosDataPushType == "1")
                        {
                            RuntimeContext.Instance.PosDataPushTypeCount++;
                            this.Call<PushFrontMessageService>(new { front = "modfiybasicdata", msg = $"{RuntimeContext.Instance.PosDataPushTypeCount}" });
                        }
                        else PushActivityFunc?.Invoke(msg, false);
                        ExtraProcess(msg, 1);
                    }
                    break;

                case "MSGCODE-0400"://开始维护

                    // The UI is told before the flag changes, and the message is acknowledged
                    // last.
                    NotifyMsg($"StartMaintain");
                    RuntimeContext.Instance.IsMaintain = 1;
                    ExtraProcess(msg);
                    break;

                case "MSGCODE-0500"://结束维护
                    {
                        NotifyMsg("EndMaintain");
                        RuntimeContext.Instance.IsMaintain = 0;
                        ExtraProcess(msg);
                    }

                    break;

                case "MSGCODE-148":
                    {

                        ExtraProcess(msg);
                        // A new MainPosEcho is created for each message.
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().PosCashierModeChange(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-188"://转自助结账
                    {
                        ExtraProcess(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs(type, msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-189": //转自助结账打印小票
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.GetTableOrderSertvice.GetPrintOrderInfo(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs(type, msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-198":
                    {
                        ExtraProcess(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().ReConnection(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-199":  //发送换餐消息时更新预桌后台桌台信息
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.SaveAdvanceTableService.GetAdvanceTableDetail(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-200":  //4G桌台换桌同步更新订单信息
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.SyncOnlineService.GetLine4GOrderInfo(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-202":  //4G桌台换桌同步更新桌台信息
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.BasicCommodityData.Restaurant.LoadingRestaurantTableConfig.GetLineTableCompleteInfo(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs(type, msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-203":  //4G桌台桌清除订单后同步
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.CancelBillingService.CancelBilling(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs(type, msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-204":  //4G发送changeduty消息
                    {
                        ExtraProcess(msg);
                        new FendaTec.Services.ChangeDutyExpand.SavePayRecordService().SaveChangeDutyData(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-205":  //4G转台同时更新后台桌台数据
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.RestaurantTurnTableService.GetLineTurnTableData(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-206":   //4G桌台换桌同步桌台详情
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.BasicCommodityData.Restaurant.LoadingRestaurantTableConfig.SyncLineTableDetail(msg);
                        new FendaTec.Services.HttpListener.WebSocketServerHost.MainPosEcho().TransferServiceWs(type, msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-301":
                    //4G桌台领位接单消息 清除后台桌台的暂停开始及暂停总时长
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.BasicCommodityData.Restaurant.LoadingRestaurantTableConfig.GetTablePausesTimeInfo(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-302":
                    //4G桌台退出清台页面上送的桌台消息 后台同时刷新
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.UpdateTableConfigByNoService.UpdateTableStatusFree(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-303":
                    //4G桌台退出清台合并桌后状态刷新
                    {
                        ExtraProcess(msg);
                        FendaTec.Services.Restaurant.UpdateTableConfigByNoService.UpdateMergerTableStatus(msg);
                        ExtraProcess(msg, 1);
                        break;
                    }
                case "MSGCODE-155":
                case "MSGCODE-156":
                case "MSGCODE-103":
                case "MSGCODE-142":
                case "MSGCODE-161":
                case "MSGCODE-166":
                case "MSGCODE-167":
                case "MSGCODE-168":
                case "MSGCODE-178":
                case "MSGCODE-180":
                case "MSGCODE-181":
                case "MSGCODE-182":
                case "MSGCODE-901":
                case "MSGCODE-191":
                case "MSGCODE-192":
                case "MSGCODE-222":
                case "MSGCODE-201":
                case "MSGCODE-214":
                case "MSGCODE-913":
                    // Acknowledged and forwarded through ExtraProcess only; return skips the final
                    // block.
                    ExtraProcess(msg);
                    return;

                default:
                    {
                        // Unknown types are still forwarded to the master below when their id is
                        // new.
                        LogHelper.Info("type is unhandle");
                    }
                    break;
            }

            // Reached after break cases; only messageid is read from the parsed body.
            MessageEntity m = JsonConvert.DeserializeObject<MessageEntity>(msg); // 最好是取消息体

            // An empty or unseen id is forwarded, but the id is not added to MsgBag here, so a
            // repeat of such a message is forwarded again.
            if (string.IsNullOrEmpty(m.messageid) || !MsgBag.ContainsKey(m.messageid))
            {
                LogHelper.Info($"msg send id1:{sendid}");
                var r = SendMasterFunc?.Invoke(msg, sendid); // 前面的收到，这里为空
                LogHelper.Info($"msg rev id1:{r}");
            }
        }

        public void ExtraProcess(string msg, int type = 0)
        {
            // Type 0 replies with the bare message id, any other value with JSON holding
            // messageid, messagepid and messagestatu "04". Forwarding happens only the first time
            // an id is seen; the reply is sent on every call.
            MessageEntity m = JsonConvert.DeserializeObject<MessageEntity>(msg); // 最好是取消息体
            if (!MsgBag.ContainsKey(m.messageid))
            {
                LogHelper.Info("messageid:" + m.messageid);
                // Only key presence matters; the stored value is always 1.
                MsgBag.TryAdd(m.messageid, 1);
                int sendid = new Random().Next(100000);
                LogHelper.Info($"msg send id:{sendid}");
                // The result is the int from the last subscriber, or null when none is attached,
                // and is only logged.
                var ret = SendMasterFunc?.Invoke(msg, sendid);
                LogHelper.Info($"msg rev id:{ret}");
            }
            else LogHelper.Info("messageid is distinct messageid:" + m.messageid);

            if (type == 0)
            {
                WS.Send(m.messageid);
            }
            else
            {
                var message = new { messageid = m.messageid, messagepid = m.messagepid, messagestatu = "04" };
                WS.Send(JsonConvert.SerializeObject(message));
            }
            LogHelper.Info("msg sended");
        }

        /// <summary>
        /// Shape used to pull ids out of a push message; this class reads messageid and messagepid,
        /// and Json.NET fills the other properties when present.
        /// </summary>
        public class MessageEntity
        {
            public string messageservicename { get; set; }

            public string platformtype { get; set; }

            public string messagetitle { get; set; }

            public string deviceno { get; set; }

            public string messageextras { get; set; }

            public string userid { get; set; }

            public string messageid { get; set; }

            public string messagepid { get; set; }

            public string messageecontent { get; set; }

            public string messageservicecode { get; set; }
        }
    }
}
