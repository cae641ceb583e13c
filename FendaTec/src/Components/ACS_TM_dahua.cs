/*
 * Pushes PLU records to a scale over TCP port 4001 as text commands. Each command is turned into
 * bytes by StringConvert.convertStringToBytesForTMC and written with
 * CommodityToPLUUtils.sendMessage_btye. A run connects and, if clearing, sends "!0IA" and "!0HA"
 * and waits 20 seconds. It then sends an "!0O" settings command carrying the barcode style, an
 * "!0Z01A" command carrying the logged-in user's branch name, and one message per record 500 ms
 * apart, and closes the socket. The string overload runs on a thread-pool thread and reports
 * statuses to the embedded browser page; the other overload runs synchronously and returns a bool.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class ACS_TM_dahua : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_dahua(" + ss + ")");
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
            // Parsed before queuing and outside any try, so a malformed address throws to the
            // caller.
            IPAddress iPAddress = IPAddress.Parse(syncScaleVM.ip);
            List<PluMessageEntity> pluMessageEntities = syncScaleVM.pluMessageEntityList;
            int clear = syncScaleVM.clean;
            // Each status goes to the page's syncCommoditytoBarcodeScaleCallBack on its own task,
            // so this code does not fix the order in which the page sees them.
            Action<string, int> sendMessage = (string syncScaleStatus, int point) =>
            {
                SyncScaleEntity syncScaleEntity = new SyncScaleEntity();
                syncScaleEntity.status = syncScaleStatus;
                syncScaleEntity.point = point;
                Task.Factory.StartNew(() =>
                {
                    CefCoreServices.Engine.ExecuteCallback("syncCommoditytoBarcodeScaleCallBack", JsonConvert.SerializeObject(syncScaleEntity));
                });
            };
            ThreadPool.QueueUserWorkItem(state =>
            {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                bool isOpen = false;
                try
                {
                    sendMessage("SOCKET_OPENING", 0);
                    // A synchronous Connect that fails throws. That skips the retry loop and
                    // leaves isOpen false, so the page ends up with SOCKET_NO_OPEN.
                    s.Connect(new IPEndPoint(iPAddress, 4001));
                    logger.Info("尝试打开socket...");
                    if (s.Connected)
                    {
                        logger.Info("socket is connect...");
                        sendMessage("SOCKET_OPENED", 0);
                        isOpen = true;
                        logger.Info("socket打开成功...");
                    }
                    else
                    {
                        // Makes up to 10 further attempts 100 ms apart and stops at the first one
                        // that reports Connected.
                        int openNumber = 0;
                        while (!isOpen && openNumber < 10)
                        {
                            openNumber++;
                            s.Connect(new IPEndPoint(iPAddress, 4001));
                            Thread.Sleep(100);
                            if (s.Connected)
                            {
                                logger.Info("sockt is connected");
                                isOpen = true;
                                sendMessage("SOCKET_OPENED", 0);
                                logger.Info("socket 打开成功");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("SyncCommoditytoBarcodeScale异常>>" + ex.Message + ex.StackTrace);
                }
                if (isOpen)
                {
                    try
                    {
                        // Both limits are 5000 ms; a send that times out throws into the catch
                        // below and is reported as SOCKET_ERR.
                        s.SendTimeout = 1000*5;
                        s.ReceiveTimeout = 1000 * 5;
                        if (clear == 1)
                        {
                            sendMessage("PLU_CLEANING", 0);
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0IA"), s);
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0HA"), s);
                            logger.Info("正在清除历史数据");
                            // Blocks this pool thread for 20 seconds before any settings or
                            // records are sent.
                            Thread.Sleep(1000 * 20);
                        }
                        // PLU_CLEANED is sent even when no clearing was requested.
                        sendMessage("PLU_CLEANED", 0);
                        sendMessage("PLU_SYNCING", 0);
                        logger.Info("开始同步");
                        // The cached style goes between "01050301" and a fixed tail. The
                        // synchronous overload builds the same command from the device's style and
                        // quantile.
                        string  barcodeStyle = CacheManager.GetBarcodeStyle();
                        CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0O" + "01050301" + barcodeStyle  + "000100000100010001000000000000000001"), s);
                        // Reads the branch name of the logged-in user; if no user entity is set,
                        // this throws and the run ends as SOCKET_ERR.
                        CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0Z01A" + StringConvert.getWordCode(LoginUserManager.Instance.UserEntity.branchname) + "0000B"), s);
                        for (int i = 0; i < pluMessageEntities.Count; i++)
                        {
                            // Records whose message comes back empty are skipped without a
                            // progress update but still cost the 500 ms pause. Progress is
                            // 1-based: with three records where the second is empty, the page sees
                            // PLU_SYNCING with points 1 and 3. Sending 100 records takes about 50
                            // seconds, plus 20 when clearing.
                            string message = CommodityToPLUUtils.CommodityToPLU_BLS(pluMessageEntities[i]);
                            if(!string.IsNullOrEmpty(message))
                            {
                                CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC(message), s);
                                sendMessage("PLU_SYNCING", i + 1);
                            }
                            logger.Info("正在同步第" + (i + 1).ToString() + "条商品数据");
                            Thread.Sleep(500);
                        }
                        try
                        {
                            // A failure while closing is only logged; PLU_SYNCED is still sent.
                            s.Close();
                        }
                        catch (Exception ee)
                        {
                            logger.Info("socket close err>>" + ee.Message + ee.StackTrace);
                        }
                        sendMessage("PLU_SYNCED", 0);
                        logger.Info("同步完成");
                    }
                    catch (Exception exs)
                    {
                        logger.Error("socket 超时异常", exs);
                        sendMessage("SOCKET_ERR", 0);
                    }

                }
                else
                {
                    // Reached when no connection was made; the socket is closed and the page gets
                    // SOCKET_NO_OPEN.
                    s.Close();
                    sendMessage("SOCKET_NO_OPEN", 0);
                }
            });
        }

        /// <summary>
        /// Synchronous variant with no page statuses. It uses the device instance's barcode style
        /// and quantile, and CommodityToPLU rather than CommodityToPLU_BLS. It returns true once
        /// every record has been processed and the close attempted, even if some records gave empty
        /// messages and were skipped. Connection or send failures are logged and return false. The
        /// address parse sits outside the try and throws to the caller.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            
            bool isSuccess = false;
            IPAddress iPAddress = IPAddress.Parse(ss.deviceInstance.ipaddress); 
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;
            try
            {
                // A failure creating the socket lands in the outer catch and returns false.
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                bool isOpen = false;
                try
                {
                    s.Connect(new IPEndPoint(iPAddress, 4001));
                    logger.Info("尝试打开socket...");
                    if (s.Connected)
                    {
                        logger.Info("socket is connect...");
                        isOpen = true;
                        logger.Info("socket打开成功...");
                    }
                    else
                    {
                        int openNumber = 0;
                        while (!isOpen && openNumber < 10)
                        {
                            openNumber++;
                            s.Connect(new IPEndPoint(iPAddress, 4001));
                            Thread.Sleep(100);
                            if (s.Connected)
                            {
                                logger.Info("sockt is connected");
                                isOpen = true;
                                logger.Info("socket 打开成功");
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    logger.Error("SyncCommoditytoBarcodeScale异常>>" + ex.Message + ex.StackTrace);
                }


                if (isOpen)
                {
                    
                    try
                    {
                        s.SendTimeout = 1000 * 5;
                        s.ReceiveTimeout = 1000 * 5;
                        if (clear == 1)//全量覆盖
                        {
                            
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0IA"), s);
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0HA"), s);
                            logger.Info("正在清除历史数据");
                            Thread.Sleep(1000 * 20);
                        }
                        logger.Info("开始同步");
                        String barCodeStyle = ss.deviceInstance.barcodestyle;
                        String quantile = ss.deviceInstance.quantile;
                        // A null quantile defaults to "00", which gives the tail
                        // "000100000100010001000000000000000001", the same tail the string
                        // overload sends.
                        if (quantile == null)
                        {
                            quantile = "00";
                        }
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0O" + "01050301" + barCodeStyle + quantile + "0100000100010001000000000000000001"), s);
                            CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC("!0Z01A" + StringConvert.getWordCode(LoginUserManager.Instance.UserEntity.branchname) + "0000B"), s);
                        
                        for (int i = 0; i < pluMessageEntities.Count; i++)
                        {
                            string message = CommodityToPLUUtils.CommodityToPLU(pluMessageEntities[i]);
                            if (!string.IsNullOrEmpty(message))//如果标签格式不为空才进行发送
                            {
                                CommodityToPLUUtils.sendMessage_btye(StringConvert.convertStringToBytesForTMC(message), s);
                            }
                            logger.Info("正在同步第" + (i + 1).ToString() + "条商品数据");
                            Thread.Sleep(500);
                        }
                        try
                        {
                            s.Close();

                        }
                        catch (Exception ee)
                        {
                            logger.Info("socket close err>>" + ee.Message + ee.StackTrace);
                        }
                        isSuccess = true;
                        logger.Info("同步完成");
                    }
                    catch (Exception exs)
                    {
                        logger.Error("socket 超时异常", exs);
                    }
                    
                }
                else
                {
                    // With no connection the socket is closed and isSuccess stays false.
                    s.Close();
                    logger.Error("socket 没有打开");
                }
            }
            catch (Exception et)
            {
                logger.Error("socket 初始化失败" + et.Message, et);
            }
             return isSuccess;
        }
    }
}
