/*
 * Sends PLU records to a barcode scale over a raw TCP connection on port 4001, in two forms. The
 * string overload parses a JSON SyncScaleVM, returns at once and does the work on a thread-pool
 * thread, reporting each stage to the embedded browser through the
 * syncCommoditytoBarcodeScaleCallBack callback. The BarcodeScaleVM overload does the same work on
 * the calling thread and returns the outcome as a bool. Both follow one order: connect, send a
 * fixed setup message, optionally clear the scale, open a DWL PLU block, send one message per
 * record with a 500 ms pause, then close the block with END PLU.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using FendaTec.Core;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class ACS_TM_naikesi : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 商品数据同步到条码秤
        /// </summary>
        /// <param name="ss"></param>
        /// <returns></returns>
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            // The whole JSON input is logged, including every record in the list.
            logger.Info("syncCommoditytoBarcodeScale_naikesi(" + ss + ")");
            // Deserializing and parsing the IP happen on the caller's thread before any work is
            // queued, so malformed JSON or an invalid address throws to the caller and no status
            // callback is ever sent.
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
            IPAddress ip = IPAddress.Parse(syncScaleVM.ip);
            List<PluMessageEntity> pluMessageEntities = syncScaleVM.pluMessageEntityList;
            int clear = syncScaleVM.clean;
            // sendMessage packs a status and a progress count into a SyncScaleEntity and posts it
            // to the browser on its own task, so the sync loop never waits for the callback;
            // because each post is a separate task, this code does not fix the order in which the
            // callbacks run.
            System.Action<string, int> sendMessage = (syncScaleStatus, point) =>
            {
                SyncScaleEntity syncScaleEntity = new SyncScaleEntity();
                syncScaleEntity.status = syncScaleStatus;
                syncScaleEntity.point = point;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    CefCoreServices.Engine.ExecuteCallback("syncCommoditytoBarcodeScaleCallBack", JsonConvert.SerializeObject(syncScaleEntity));
                });

            };

            // From here on the method has already returned, so the caller learns the outcome only
            // from the statuses: SOCKET_OPENING, then SOCKET_OPENED or SOCKET_NO_OPEN, then the
            // PLU_ stages ending in PLU_SYNCED, or SOCKET_ERR.
            ThreadPool.QueueUserWorkItem(state =>
            {


                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                bool is_open = false;
                try
                {
                    sendMessage("SOCKET_OPENING", 0);
                    // Connect throws when the scale cannot be reached; the catch below logs it,
                    // is_open stays false and the path ends with SOCKET_NO_OPEN.
                    socket.Connect(new IPEndPoint(ip, 4001));
                    logger.Info("尝试打开socket...");
                    if (socket.Connected)
                    {
                        logger.Info("socket is connect...");
                        sendMessage("SOCKET_OPENED", 0);
                        is_open = true;
                        logger.Info("socket打开成功...");
                    }
                    else
                    {
                        // Retry path: up to 10 more attempts, each followed by a 100 ms pause,
                        // stopping as soon as Connected turns true.
                        int times = 0;
                        while (!is_open && times < 10)
                        {
                            times++;
                            socket.Connect(new IPEndPoint(ip, 4001));
                            Thread.Sleep(100);
                            if (socket.Connected)
                            {
                                logger.Info("sockt is connected");
                                is_open = true;
                                sendMessage("SOCKET_OPENED", 0);
                                logger.Info("socket 打开成功");
                            }

                        }

                    }
                }
                catch (System.Exception e)
                {
                    logger.Error("SyncCommoditytoBarcodeScale异常>>" + e.Message + e.StackTrace);
                }


                // is_open gates the whole protocol; a socket that never connected is only closed
                // and reported.
                if (is_open)
                {
                    try
                    {
                        // Any send or receive that takes longer than 5 seconds raises an
                        // exception, which ends the sync with SOCKET_ERR.
                        socket.SendTimeout = 5000;
                        socket.ReceiveTimeout = 5000;
                        // This fixed setup message is sent byte for byte before any clear or
                        // download.
                        byte[] byte_init = new byte[] { 68, 87, 76, 9, 66, 65, 82, 9, 13, 10, 66, 65, 82, 9, 49, 9, 9, 49, 9, 48, 9, 50, 9, 50, 9, 66, 50, 48, 48, 70, 53, 48, 48, 76, 53, 48, 48, 65, 48, 48, 48, 65, 48, 48, 48, 65, 48, 48, 48, 9, 13, 10, 69, 78, 68, 9, 66, 65, 82, 9, 13, 10 };
                        CommodityToPLUUtils.sendMessage_btye_SDL(byte_init, socket);
                        String DWL = "DWL";
                        String PLU = "PLU";
                        String END = "END";

                        // A clear sends CLR PLU, waits 5 s, sends CLR END, then waits another 1 s,
                        // so it adds about 6 s before the download starts.
                        if (clear == 1)
                        {
                            sendMessage("PLU_CLEANING", 0);
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL("CLR", PLU), socket);
                            Thread.Sleep(5000);
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL("CLR", END), socket);
                            logger.Info("正在清除历史数据");
                            Thread.Sleep(1000);
                        }
                        // PLU_CLEANED is reported even when no clear was asked for, so the browser
                        // sees the same status sequence either way.
                        sendMessage("PLU_CLEANED", 0);
                        sendMessage("PLU_SYNCING", 0);
                        logger.Info("开始同步");
                        string barcodestyle = CacheManager.GetBarcodeStyle();
                        // DWL PLU opens the download block; every record message must fall between
                        // this and the END PLU message.
                        CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(DWL, PLU), socket);
                        // Each record becomes one message built from plu, barcode, type, price,
                        // commodityName and indate. Progress reports i + 1 after each send, so 3
                        // records give the counts 1, 2, 3, and the 500 ms pause per record makes
                        // them take at least 1.5 s.
                        for (int i = 0; i < pluMessageEntities.Count; i++)
                        {
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(
                                   pluMessageEntities.ElementAt(i).plu,
                                   pluMessageEntities.ElementAt(i).barcode,
                                   pluMessageEntities.ElementAt(i).type,
                                   pluMessageEntities.ElementAt(i).price,
                                   pluMessageEntities.ElementAt(i).commodityName,
                                   pluMessageEntities.ElementAt(i).indate), socket);
                            sendMessage("PLU_SYNCING", i + 1);
                            logger.Info("正在同步第" + (i + 1) + "条商品数据");
                            Thread.Sleep(500);
                        }
                        // END PLU closes the block after the last record; with an empty list the
                        // block is opened and closed with nothing in it.
                        CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(END, PLU), socket);
                        // A failure while closing is only logged, so PLU_SYNCED is still reported.
                        try { socket.Close(); } catch (System.Exception ex) { logger.Error("socket close err>>" + ex.Message + ex.StackTrace); };
                        sendMessage("PLU_SYNCED", 0);
                        logger.Info("同步完成");

                    }
                    catch (System.Exception e)
                    {
                        // Any exception during the protocol, a 5 s timeout included, ends the sync
                        // here with SOCKET_ERR, and the later steps are skipped.
                        logger.Error("socket 超时异常", e);
                        sendMessage("SOCKET_ERR", 0);
                    }
                }
                else
                {
                    // The socket is closed even though it never connected, and the browser is told
                    // with SOCKET_NO_OPEN.
                    socket.Close();
                    sendMessage("SOCKET_NO_OPEN", 0);
                }



            });

        }

        /// <summary>
        /// Same protocol as the string overload but blocking and without callbacks; true comes back
        /// only after END PLU has been sent and the close attempt has run.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            bool res = false;
            // Parsing happens outside both try blocks, so an invalid IP throws to the caller
            // rather than returning false.
            IPAddress ip = IPAddress.Parse(ss.deviceInstance.ipaddress);
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;

            try
            {

                // The outer try wraps socket creation and everything after it, so an unexpected
                // error gives false instead of escaping.
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                bool is_open = false;
                try
                {
                    logger.Info("尝试打开socket...");
                    socket.Connect(new IPEndPoint(ip, 4001));
                    if (socket.Connected)
                    {
                        logger.Info("socket is connect...");
                        is_open = true;
                        logger.Info("socket打开成功...");
                    }
                    else
                    {
                        int times = 0;
                        while (!is_open && times < 10)
                        {
                            times++;
                            socket.Connect(new IPEndPoint(ip, 4001));
                            Thread.Sleep(100);
                            if (socket.Connected)
                            {
                                logger.Info("sockt is connected");
                                is_open = true;
                                logger.Info("socket 打开成功");
                            }

                        }

                    }
                }
                catch (System.Exception e)
                {
                    // A failed connect is logged here; is_open stays false and the method returns
                    // false.
                    logger.Error("SyncCommoditytoBarcodeScale异常>>" + e.Message + e.StackTrace);
                }


                if (is_open)
                {
                    try
                    {
                        socket.SendTimeout = 5000;
                        socket.ReceiveTimeout = 5000;
                        byte[] byte_init = new byte[] { 68, 87, 76, 9, 66, 65, 82, 9, 13, 10, 66, 65, 82, 9, 49, 9, 9, 49, 9, 48, 9, 50, 9, 50, 9, 66, 50, 48, 48, 70, 53, 48, 48, 76, 53, 48, 48, 65, 48, 48, 48, 65, 48, 48, 48, 65, 48, 48, 48, 9, 13, 10, 69, 78, 68, 9, 66, 65, 82, 9, 13, 10 };
                        CommodityToPLUUtils.sendMessage_btye_SDL(byte_init, socket);
                        String DWL = "DWL";
                        String PLU = "PLU";
                        String END = "END";

                        if (clear == 1)
                        {
                            logger.Info("正在清除历史数据");
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL("CLR", PLU), socket);
                            Thread.Sleep(5000);
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL("CLR", END), socket);
                            Thread.Sleep(1000);
                        }
                        // Both messages are logged whether or not a clear ran.
                        logger.Info("清除历史数据成功");
                        logger.Info("开始同步");
                        var barcodestyle = ss.deviceInstance.barcodestyle;
                        CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(DWL, PLU), socket);
                        // The 500 ms pause per record makes the call block for at least 5 s with
                        // 10 records, on top of about 6 s when a clear was requested.
                        for (int i = 0; i < pluMessageEntities.Count; i++)
                        {
                            CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(
                                   pluMessageEntities.ElementAt(i).plu,
                                   pluMessageEntities.ElementAt(i).barcode,
                                   pluMessageEntities.ElementAt(i).type,
                                   pluMessageEntities.ElementAt(i).price,
                                   pluMessageEntities.ElementAt(i).commodityName,
                                   pluMessageEntities.ElementAt(i).indate), socket);
                            logger.Info("正在同步第" + (i + 1) + "条商品数据");
                            Thread.Sleep(500);
                        }
                        CommodityToPLUUtils.sendMessage_btye_SDL(StringConvert.convertStringToBytesForTMCSDL(END, PLU), socket);

                        // A close failure is only logged, so res still becomes true.
                        try { socket.Close(); } catch (System.Exception ex) { logger.Error("socket close err>>" + ex.Message + ex.StackTrace); };
                        res = true;
                        logger.Info("同步完成");

                    }
                    catch (System.Exception e)
                    {
                        // A timeout or send failure at any step leaves res false and skips the
                        // remaining messages.
                        logger.Error("socket 超时异常", e);
                    }
                }
                else
                {
                    // The socket never connected: it is closed and false is returned.
                    socket.Close();
                    logger.Info("socket 未打开");
                }

            }
            catch (System.Exception e)
            {
                logger.Error("SyncCommoditytoBarcodeScale异常>>" + e.Message + e.StackTrace);
            }

            return res;
        }
    }
}
