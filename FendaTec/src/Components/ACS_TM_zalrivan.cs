/*
 * Pushes PLU records to a scale as UDP datagrams on port 5100, sent from a local port the OS
 * chooses. Each datagram is a hex string turned into bytes by HexUtils.String2Byte. Every run
 * first sends one fixed packet. With clean set to 1 it also sends a second fixed packet and asks
 * CommodityToPLUUtils.Commodity2PLUCommand for mode 2 commands, otherwise for mode 1. It then
 * sends each command back to back and closes. The string overload runs on a thread-pool thread and
 * reports statuses to the embedded browser page; the other overload runs synchronously and returns
 * a bool.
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
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class ACS_TM_zalrivan : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_zalrivan(" + ss + ")");
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
            // Parsed before queuing and outside any try, so a malformed address throws to the
            // caller.
            IPAddress iPAddress = IPAddress.Parse(syncScaleVM.ip);
            List<PluMessageEntity> pluMessageEntities = syncScaleVM.pluMessageEntityList;
            int clear = syncScaleVM.clean;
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
            ThreadPool.QueueUserWorkItem(state => {
                UdpClient udpClient = new UdpClient(0);
                bool isOpen = false;
                try
                {
                    sendMessage("SOCKET_OPENING", 0);
                    // Connect on a UDP client only sets the default remote endpoint and exchanges
                    // no packets, so isOpen becomes true whether or not a scale is listening.
                    udpClient.Connect(new IPEndPoint(iPAddress, 5100));
                    logger.Info("尝试打开socket...");
                    isOpen = true;
                }
                catch (Exception ex)
                {
                    logger.Error("SyncCommoditytoBarcodeScale异常>>" + ex.Message + ex.StackTrace);
                }
                if (isOpen)
                {
                    try
                    {
                        List<string> commondList;
                        // The command list is built after the fixed packets have gone out. If
                        // building it throws, those packets were already sent and the page gets
                        // SOCKET_ERR.
                        if (clear == 1)
                        {
                            udpClient.Send(HexUtils.String2Byte("03ff30ff0000000000003300"), HexUtils.String2Byte("03ff30ff0000000000003300").Length);
                            udpClient.Send(HexUtils.String2Byte("03ff42ff010000000000000100004100"), HexUtils.String2Byte("03ff42ff010000000000000100004100").Length);
                            commondList = CommodityToPLUUtils.Commodity2PLUCommand(pluMessageEntities, 2);
                            logger.Info("正在清除历史数据");
                        }
                        else
                        {
                            udpClient.Send(HexUtils.String2Byte("03ff30ff0000000000003300"), HexUtils.String2Byte("03ff30ff0000000000003300").Length);
                            commondList = CommodityToPLUUtils.Commodity2PLUCommand(pluMessageEntities, 1);
                        }
                        // No PLU_CLEANING is sent, and PLU_SYNCING carries 0 with no per-command
                        // progress after it.
                        sendMessage("PLU_CLEANED", 0);
                        sendMessage("PLU_SYNCING", 0);
                        logger.Info("开始同步");
                        // Sends have no pause and wait for no reply. UDP Send returns once the
                        // datagram is handed to the network stack, so PLU_SYNCED means all
                        // datagrams were sent, not that the scale received them.
                        for (int i = 0; i < commondList.Count; i++)
                        {
                            udpClient.Send(HexUtils.String2Byte(commondList[i]), HexUtils.String2Byte(commondList[i]).Length);
                        }
                        try
                        {
                            udpClient.Close();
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
                    // Reached when the connect step threw; the client is closed and the page gets
                    // SOCKET_NO_OPEN.
                    udpClient.Close();
                    sendMessage("SOCKET_NO_OPEN", 0);
                }
            });
        }

        /// <summary>
        /// Synchronous variant with no page statuses: it returns true once all commands have been
        /// sent, or false if any step throws. The address parse is outside the try and throws to
        /// the caller, while a failing Connect is caught by the outer catch.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_zalrivan(" + ss + ")");
            bool isSuccess = false;
            IPAddress iPAddress = IPAddress.Parse(ss.deviceInstance.ipaddress);
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;
            try
            {
                UdpClient udpClient = new UdpClient(0);
                udpClient.Connect(new IPEndPoint(iPAddress, 5100));
                bool isOpen = false;

                logger.Info("尝试打开socket...");
                // isOpen is set as soon as Connect returns, so the result depends only on whether
                // the sends throw.
                isOpen = true;
                if (isOpen)
                {
                    try
                    {
                        List<string> commondList;
                        if (clear == 1)//全量覆盖
                        {
                            udpClient.Send(HexUtils.String2Byte("03ff30ff0000000000003300"), HexUtils.String2Byte("03ff30ff0000000000003300").Length);
                            udpClient.Send(HexUtils.String2Byte("03ff42ff010000000000000100004100"), HexUtils.String2Byte("03ff42ff010000000000000100004100").Length);
                            commondList = CommodityToPLUUtils.Commodity2PLUCommand(pluMessageEntities, 2);
                            logger.Info("正在清除历史数据");
                        }
                        else
                        {
                            udpClient.Send(HexUtils.String2Byte("03ff30ff0000000000003300"), HexUtils.String2Byte("03ff30ff0000000000003300").Length);
                            commondList = CommodityToPLUUtils.Commodity2PLUCommand(pluMessageEntities, 1);
                        }
                        logger.Info("清除历史数据完毕");
                        logger.Info("开始同步PLU数据");
                        for (int i = 0; i < commondList.Count; i++)
                        {
                            udpClient.Send(HexUtils.String2Byte(commondList[i]), HexUtils.String2Byte(commondList[i]).Length);
                        }
                        try
                        {
                            udpClient.Close();

                        }
                        catch (Exception ee)
                        {
                            logger.Info("socket close err>>" + ee.Message + ee.StackTrace);
                        }
                        // As in the string overload, success means the datagrams were sent, not
                        // that the scale acknowledged them.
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
                    udpClient.Close();
                }
            }
            catch (Exception et)
            {
                logger.Info("SyncCommoditytoBarcodeScale异常>>" + et.Message + et.StackTrace);
            }
            return isSuccess;
        }
    }
}
