/*
 * Runs the main register's WebSocket server and tracks the registers connected to it. Open starts
 * the server once and records this machine as the main register. Each MainPosEcho session checks
 * the client's shop and branch against the logged-in user, answers ping with pong, stamps the
 * client IP's last-seen time in DeviceDic and upserts its device record on a background task. The
 * parameterless UpdateDeviceInfo turns those stamps into offline status. Logout and CancelBind
 * flag IPs for a getout or cancelbind reply. The broadcast methods push commands to all clients,
 * and PosCashierModeChange and ReConnection also shut the server down through Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Core;
using FendaTec.Dao.Restaurant;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.Restaurant;
using FendaTec.Utils;

namespace FendaTec.Services.HttpListener
{
    public class WebSocketServerHost : WebSocketBehavior
    {
        private static DeviceInfoManager deviceInfoManager = new DeviceInfoManager();
        /// <summary>
        /// Maps a client IP to the last time a message or connection came from it. This file locks
        /// the dictionary itself around each read and write.
        /// </summary>
        public static Dictionary<string, DateTime> DeviceDic = new Dictionary<string, DateTime>();
        /// <summary>
        /// An IP listed here gets a getout message after each message it sends, until it reconnects
        /// through OnOpen and is removed.
        /// </summary>
        private static List<string> LogoutIpList = new List<string>();
        /// <summary>
        /// Works the same way as LogoutIpList, but sends a cancelbind message.
        /// </summary>
        private static List<string> CancelBindList = new List<string>();
        private static readonly object Lock = new object();
        /// <summary>
        /// The single server instance: null means not running, and Open builds a server only while
        /// it is null.
        /// </summary>
        private static WebSocketServer webSocket;
        public static void Open()
        {
            try
            {
                // Calling Open while the server exists does nothing, so repeated calls such as the
                // one from OnError neither restart nor re-register.
                if (webSocket == null)
                {
                    // Binds to this machine's own IP and the main-register socket port; sessions
                    // are served at /mainposwebsocket.
                    webSocket = new WebSocketServer($"ws://{AppContext.Instance.Ip}:{RuntimeContext.Instance.MainPosSocketPort}");
                    webSocket.AddWebSocketService<MainPosEcho>("/mainposwebsocket");
                    webSocket.Start();

                    // After Start, this machine's record is upserted by its device code with
                    // cashierrole "1", status "1" and source "1".
                    DeviceInfoEntity entity = deviceInfoManager.GetDeviceInfoByDevicecode(EnvironmentCache.Instance.DeviceUniqueCode);

                    if (entity != null)
                    {
                        entity.cashierrole = "1";
                        entity.status = "1";
                        entity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        entity.beattime = StringHelper.ToDateTimeStr(DateTime.Now);
                        entity.source = "1";
                        deviceInfoManager.Update(entity);
                    }
                    else
                    {
                        // A new record copies shop and branch from the logged-in user; with no
                        // user the access throws and is only logged by the catch.
                        UserEntity user = LoginUserManager.Instance.UserEntity;
                        entity = new DeviceInfoEntity
                        {
                            shopcode = user.shopcode,
                            branchcode = user.branchcode,
                            clientip = AppContext.Instance.Ip,
                            uniquecode = EnvironmentCache.Instance.DeviceUniqueCode,
                            devicename = Environment.MachineName,
                            status = "1",
                            cashierrole = "1",
                            createtime = StringHelper.ToDateTimeStr(DateTime.Now),
                            beattime = StringHelper.ToDateTimeStr(DateTime.Now),
                            source = "1"
                        };
                        deviceInfoManager.Add(entity);
                    }
                    
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("WebSocketServerHost err", e);
            }

        }
        public static void Close()
        {
            try
            {
                // SendMessage uses only the static server, so a fresh MainPosEcho is enough to
                // broadcast logout to every client before the server stops.
                var webSocketSharp = new MainPosEcho();
                webSocketSharp.SendMessage("logout", "主收银已经退出");
                webSocket?.Stop();
                webSocket = null;
            }
            catch (Exception e)
            {
                LogHelper.Error("WebSocketServerHost.Close err", e);
            }
        }

        /// <summary>
        /// Upserts the record for a newly opened session, keyed by the client's device id. An
        /// existing record gets the given status and fresh times. Otherwise it adds a sub-register
        /// record (cashierrole "2", source "0") with status "1" whatever status was passed.
        /// </summary>
        private static void UpdateDeviceInfo(string ip, string status, string devicecode)
        {
            try
            {
                lock (Lock)
                {
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    DeviceInfoEntity entity = deviceInfoManager.GetDeviceInfoByDevicecode(devicecode);
                
                    if (entity != null)
                    {
                        entity.status = status;
                        entity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        entity.beattime = StringHelper.ToDateTimeStr(DateTime.Now);
                    
                        deviceInfoManager.Update(entity);
                    }
                    else
                    {
                        entity = new DeviceInfoEntity
                        {
                            shopcode = user.shopcode,
                            branchcode = user.branchcode,
                            clientip = ip,
                            uniquecode = devicecode,
                            devicename ="",
                            status = "1",
                            cashierrole = "2",
                            createtime = StringHelper.ToDateTimeStr(DateTime.Now),
                            beattime = StringHelper.ToDateTimeStr(DateTime.Now),
                            source  = "0"
                        };
                        deviceInfoManager.Add(entity);
                    }
                }
                
            }
            catch (Exception e)
            {
                LogHelper.Error("socket UpdateDeviceInfo err", e);
            }
        }

        /// <summary>
        /// Upserts the record from a login message, like the three-argument overload. The reported
        /// device name fills only an empty stored name, and the reported source always overwrites
        /// the stored one. A login without data makes respose null, which throws and is only
        /// logged.
        /// </summary>
        private static void UpdateDeviceInfo(string deviceid, string ip, string status, WsMessageData respose)
        {
            try
            {
                lock (Lock)
                {
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    DeviceInfoEntity entity = deviceInfoManager.GetDeviceInfoByDevicecode(deviceid);
                
                    if (entity != null)
                    {
                        entity.status = status;
                        if (!string.IsNullOrEmpty(respose.devicename) && string.IsNullOrEmpty(entity.devicename))
                        {
                            entity.devicename = respose.devicename;
                        }
                        entity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        entity.beattime = StringHelper.ToDateTimeStr(DateTime.Now);
                        entity.source = respose.source;
                        deviceInfoManager.Update(entity);
                    }
                    else
                    {
                        entity = new DeviceInfoEntity
                        {
                            shopcode = user.shopcode,
                            branchcode = user.branchcode,
                            clientip = ip,
                            uniquecode = deviceid,
                            devicename =respose.devicename,
                            status = "1",
                            cashierrole = "2",
                            createtime = StringHelper.ToDateTimeStr(DateTime.Now),
                            beattime = StringHelper.ToDateTimeStr(DateTime.Now),
                            source  = respose.source
                        };
                        deviceInfoManager.Add(entity);
                    }
                }
                
            }
            catch (Exception e)
            {
                LogHelper.Error("socket UpdateDeviceInfo err", e);
            }
        }

        /// <summary>
        /// Sweep over DeviceDic: each IP with a device record has an online ("1") status set to "0"
        /// once its last message is over 30 seconds old. For example, last seen at 10:00:00 and
        /// checked at 10:00:31 gives offline. beattime takes the recorded stamp. This sweep only
        /// lowers status; "1" returns through the OnOpen or login upserts.
        /// </summary>
        public static void UpdateDeviceInfo()
        {
            try
            {
                UserEntity user = LoginUserManager.Instance.UserEntity;
                List<KeyValuePair<string, DateTime>> snapshot;
                lock (DeviceDic)
                {
                    // Copying first lets the database calls run without holding the lock that each
                    // incoming heartbeat needs.
                    snapshot = DeviceDic.ToList();
                }
                foreach (KeyValuePair<string, DateTime> kvp in snapshot)
                {
                    // Records are looked up by IP here, whereas the upserts key them by device id;
                    // an IP without a record is skipped.
                    var entity = deviceInfoManager.GetDeviceInfoByIp(kvp.Key);
                    
                    if (entity !=null)
                    {
                        if (entity.status == "1")
                        {
                            if (kvp.Value.AddSeconds(30) < DateTime.Now)
                            {
                                entity.status = "0";
                            }
                        }
                        
                        entity.beattime = StringHelper.ToDateTimeStr(kvp.Value);
                        entity.updatetime = StringHelper.ToDateTimeStr(DateTime.Now);
                        deviceInfoManager.Update(entity);

                    }
                    

                }
                
            }
            catch (Exception e)
            {
                LogHelper.Error("socket UpdateDeviceInfo err", e);
            }
        }
        
        
        
        /// <summary>
        /// Session behaviour mounted at /mainposwebsocket. WebSocketSharp creates one instance per
        /// connection, and the state it touches is the outer class's static fields.
        /// </summary>
        public class MainPosEcho : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                try
                {
                    // Every message re-checks shopcode and branchcode from the connection query
                    // string; a mismatch with the logged-in user closes the socket with
                    // InvalidData and drops the message.
                    string shopcode = Context.QueryString["shopcode"];
                    string branchcode = Context.QueryString["branchcode"];
                    string deviceid = Context.QueryString["deviceid"];
                    UserEntity user = LoginUserManager.Instance.UserEntity;

                    if (user.shopcode != shopcode || user.branchcode != branchcode)
                    {
                        if (Context.WebSocket.IsAlive)
                        {
                            Context.WebSocket.Close(CloseStatusCode.InvalidData); 
                        }
                        return;
                    }

                    // A ping still goes on to refresh the heartbeat below; only the logging is
                    // skipped for it.
                    if (e.Data == "ping")
                    {
                        Send("pong");
                    }
                    
                    if(e.Data != "ping")
                        LogHelper.Info($"WebSocketServerHost OnMessage ip:{Context.UserEndPoint},data:{e.Data}");

                    string clientip = Context.UserEndPoint.ToString().Substring(0,
                        Context.UserEndPoint.ToString().LastIndexOf(':'));
                    
                    //接收设备心跳包，并判断设备是否已经断开链接，并刷新设备的在线状态
                    lock (DeviceDic)
                    {
                        if (!DeviceDic.ContainsKey(clientip))
                            DeviceDic.Add(clientip, DateTime.Now);
                        else
                            DeviceDic[clientip] = DateTime.Now;
                    }
                    
                    // Any text containing "login" is parsed as a WsMessageRespose. Its data
                    // updates the device record on a background task, so the handler does not wait
                    // for the database write.
                    if (e.Data.Contains("login"))
                    {
                        WsMessageRespose response = Newtonsoft.Json.JsonConvert.DeserializeObject<WsMessageRespose>(e.Data);
                        
                        Task.Factory.StartNew(() =>
                        {
                            UpdateDeviceInfo(deviceid, clientip, "1",response.data);
                        });

                    }

                     #region 模拟判断keepalived检测状态

                    //判断是否，需要断开
                    if (LogoutIpList.Contains(clientip))
                    {
                        // A flagged IP is told again on every message it sends, since its flag is
                        // cleared only when it reconnects in OnOpen.
                        SendMessageRequest smq = new SendMessageRequest
                        {
                            code = "getout",
                            msg = "该设备被踢出"
                        };
                        // SendTo with this session's ID reaches only the sender, not the other
                        // clients.
                        Sessions.SendTo(Newtonsoft.Json.JsonConvert.SerializeObject(smq), ID);
                    }
                    //判断是否需要解绑
                    if (CancelBindList.Contains(clientip))
                    {
                        SendMessageRequest smq = new SendMessageRequest
                        {
                            code = "cancelbind",
                            msg = "该设备需要取消绑定"
                        };
                        Sessions.SendTo(Newtonsoft.Json.JsonConvert.SerializeObject(smq), ID);
                    }

                    #endregion
                    
                }
                catch (Exception m)
                {
                    LogHelper.Error("OnMessage err", m, "", false);
                }
                
            }

            /// <summary>
            /// Runs on connect with the same shop/branch check as OnMessage. It then greets the
            /// client, upserts its record in the background, clears its flags and stamps its
            /// heartbeat.
            /// </summary>
            protected override void OnOpen()
            {
                try
                {
                    string shopcode = Context.QueryString["shopcode"];
                    string branchcode = Context.QueryString["branchcode"];
                    string deviceid = Context.QueryString["deviceid"];
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    if (user.shopcode != shopcode || user.branchcode != branchcode)
                    {
                        if (Context.WebSocket.IsAlive)
                        {
                            Context.WebSocket.Close(CloseStatusCode.InvalidData); 
                        }
                        return;
                    }

                    if (WebSocketServerHost.webSocket.WebSocketServices.Count > 10)
                    {
                        if (Context.WebSocket.IsAlive)
                        {
                            Context.WebSocket.Close();
                        }
                    }
                    
                    SendMessageRequest smq = new SendMessageRequest {code = "message"};
                    LogHelper.Info($"WebSocketServerHost OnOpen: {Context.UserEndPoint}");
                    
                    string clientip = Context.UserEndPoint.ToString().Substring(0,
                        Context.UserEndPoint.ToString().LastIndexOf(':'));
                    smq.msg = clientip + "链接成功";
                    Sessions.SendTo(Newtonsoft.Json.JsonConvert.SerializeObject(smq), ID);
                    
                    Task.Factory.StartNew(() =>
                    {
                        UpdateDeviceInfo(clientip,"1",deviceid);
                    });
                    
                    // A new connection clears any pending getout or cancelbind flag for this IP,
                    // so those commands stop being sent.
                    LogoutIpList.Remove(clientip);
                    CancelBindList.Remove(clientip);
                    
                    lock (DeviceDic)
                    {
                        if (!DeviceDic.ContainsKey(clientip))
                            DeviceDic.Add(clientip, DateTime.Now);
                        else
                            DeviceDic[clientip] = DateTime.Now;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Error("WebSocketServerHost OnOpen err",e);
                }
                
            }

            protected override void OnClose(CloseEventArgs e)
            {
                base.OnClose(e);
                LogHelper.Info("WebSocketServerHost OnClose: " + e.Reason);
            }
            
            /// <summary>
            /// Logs the error and calls Open, which rebuilds the server only if Close has already
            /// cleared it.
            /// </summary>
            protected override void OnError(ErrorEventArgs e)
            {
                LogHelper.Info($"WebSocketServerHost OnError: {e.Exception}");
                WebSocketServerHost.Open();
            }
            

            /// <summary>
            /// Only flags the IP; the getout command goes out in OnMessage on that client's next
            /// message.
            /// </summary>
            public void Logout(string ip)
            {
               LogoutIpList.Add(ip);
               
            }
            
            public void CancelBind(string ip)
            {
               CancelBindList.Add(ip);
               
            }

            /// <summary>
            /// Broadcasts to every session of every service on the server; it does nothing when the
            /// server is not running.
            /// </summary>
            public void SendMessage(string code, string msg)
            {
                try
                {
                    SendMessageRequest smq = new SendMessageRequest {code = code, msg = msg};
                    webSocket?.WebSocketServices.Broadcast(Newtonsoft.Json.JsonConvert.SerializeObject(smq));
                }
                catch (Exception e)
                {
                    LogHelper.Error("ws SendMessage err", e);
                }
            }
            /// <summary>
            /// Acts only on the main register. It parses msg as a WebSocketHost.MessageEntity whose
            /// messageextras holds a MainMessageModel. It stops when a non-empty access_code
            /// differs from the user's (an empty one passes). Otherwise it tells clients to log in
            /// again, logs out and shuts both socket hosts down.
            /// </summary>
            public void PosCashierModeChange(string msg)
            {
                try
                {
                    if (!RuntimeContext.Instance.IsMainPos)
                    {
                        return ;
                    }

                    WebSocketHost.MessageEntity messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<WebSocketHost.MessageEntity>(msg);
                    MainMessageModel mainMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<MainMessageModel>(
                        messageEntity.messageextras);
                    var access_code = mainMessage.access_code;
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    if (!string.IsNullOrEmpty(access_code) && access_code != user.access_code)
                    {
                        LogHelper.Info("收银模式切换失败:access_code不一致,不推送ws");
                        return  ;
                    }
                    
                    SendMessage("posCashierModeChange","收银机模式切换需要重新登录");
                    LoginUserManager.Instance.Login = false;
                    WebSocketHost.Instance.Close();
                    // Close then broadcasts logout and stops the server after this half-second
                    // pause.
                    System.Threading.Thread.Sleep(500); 
                    WebSocketServerHost.Close();
                    
                }
                catch (Exception e)
                {
                    LogHelper.Error("ws PosCashierModeChange err", e);
                }
            }
            
            
            
            /// <summary>
            /// Rebinds clients to a new main register. It requires mainposip, applies the same
            /// access_code rule and stores the address in RuntimeContext. It then broadcasts
            /// changebind with the new IP, the REST base and the socket address including
            /// /mainposwebsocket, and stops this server.
            /// </summary>
            public void ReConnection(string msg)
            {
                try
                {

                    if (!RuntimeContext.Instance.IsMainPos)
                    {
                        return ;
                    }

                    
                    WebSocketHost.MessageEntity messageEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<WebSocketHost.MessageEntity>(msg);
                    MainMessageModel mainMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<MainMessageModel>(
                        messageEntity.messageextras);
                    var mainposip = mainMessage.mainposip;
                    var access_code = mainMessage.access_code;
                    
                    if (string.IsNullOrEmpty(mainposip))
                    {
                        LogHelper.Info("主收银换绑失败:mainposip为空,不推送ws");
                        return  ;
                    }
                    
                   
                    UserEntity user = LoginUserManager.Instance.UserEntity;
                    if (!string.IsNullOrEmpty(access_code) && access_code != user.access_code)
                    {
                        LogHelper.Info("主收银换绑失败:access_code不一致,不推送ws");
                        return  ;
                    }

                    RuntimeContext.Instance.MainPosIp = mainposip;
                    
                    
                    SendMessageRequest smq = new SendMessageRequest
                    {
                        code = "changebind",
                        msg = messageEntity.messagetitle,
                        data = new
                        {
                            mainposip = mainposip,
                            mainposhost = $"http://{mainposip}:{RuntimeContext.Instance.MainPosHttpPort}/mainposapi",
                            mainpossockethost = $"ws://{mainposip}:{RuntimeContext.Instance.MainPosSocketPort}/mainposwebsocket"
                        }
                    };
                    // The broadcast has to come before Close, which sets webSocket to null and
                    // would turn it into a no-op; clients then also receive Close's logout.
                    webSocket?.WebSocketServices.Broadcast(Newtonsoft.Json.JsonConvert.SerializeObject(smq));
                    WebSocketServerHost.Close();
                    LoginUserManager.Instance.Login = false;
                    WebSocketHost.Instance.Close();
                }
                catch (Exception e)
                {
                    LogHelper.Error("ws ReConnection err", e);
                }
            }
            
            /// <summary>
            /// On the main register only, forwards a payload to all clients: code fills both code
            /// and msg, and msg becomes the data field.
            /// </summary>
            public void TransferServiceWs(string code, string msg)
            {
                try
                {             
                    if (!RuntimeContext.Instance.IsMainPos)
                    {
                        return ;
                    }

                   
                    SendMessageRequest smq = new SendMessageRequest
                    {
                        code = code,
                        msg = code,
                        data = msg
                    };
                    webSocket?.WebSocketServices.Broadcast(Newtonsoft.Json.JsonConvert.SerializeObject(smq));
                }
                catch (Exception e)
                {
                    LogHelper.Error("ws ReConnection err", e);
                }
            }
        }
    }
}
