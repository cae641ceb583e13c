/*
 * Pushes PLU records to a scale through QuanotraUtils. The string overload does this on a
 * thread-pool thread and reports status to the embedded browser page; the other overload runs
 * synchronously and returns true or false. Both use the same call order: BuildTask, GetDeviceInfo
 * as a reachability check, optional ClearPLU, BuildData, AddData, ExecTask and FinalizeSDK. The
 * string overload reads its barcode style from the cached scale settings and the other from the
 * device instance. The style picks the code pair passed to AddData.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    /// <summary>
    /// Drives the scale through QuanotraUtils, which works from task files kept in a per-run folder.
    /// </summary>
    public class ACS_TM_dingjian : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_dingjiana(" + ss + ")");
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
            // IPAddress.Parse runs before the work item is queued and outside any try, so a
            // malformed address throws to the caller instead of reaching the page as SOCKET_ERR.
            IPAddress iPAddress = IPAddress.Parse(syncScaleVM.ip);
            List<PluMessageEntity> pluMessageEntities = syncScaleVM.pluMessageEntityList;
            int clear = syncScaleVM.clean;
            // Any style other than exactly "dingjian_13" takes the "46" branch below, including a
            // missing property that comes back null.
            String barcodeStyle = ((dynamic)JsonConvert.DeserializeObject(CacheManager.GetBarcodeScale())).barcodeStyle_dingjian;
            // Each status is posted to the page's syncCommoditytoBarcodeScaleCallBack on its own
            // task, so nothing here fixes the order in which the page sees them.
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
                try
                {
                sendMessage("SOCKET_OPENING", 0);
                // A new GUID-named folder under temp for each run keeps the task files of
                // concurrent syncs apart.
                string tempPath = Application.StartupPath + "\\temp\\" + Guid.NewGuid().ToString();
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                QuanotraUtils sdk = new QuanotraUtils();
                sdk.TaskPath = tempPath;
                sdk.ip = iPAddress.ToString();
                string guid = Guid.NewGuid().ToString();
                sdk.BuildTask(guid);
                // If the device does not answer, the page gets SOCKET_ERR and nothing is cleared
                // or sent.
                if (!sdk.GetDeviceInfo())
                {
                    sendMessage("SOCKET_ERR", 0);
                    return;
                }
                if (clear == 1)
                {
                    sendMessage("PLU_CLEANING", 0);
                    sdk.ClearPLU();
                    sendMessage("PLU_CLEANED", 0);
                }
                sdk.BuildData();
                // Unlike the other statuses, point here carries the total number of records, and
                // no per-record progress follows.
                sendMessage("PLU_SYNCING", pluMessageEntities.Count);
                string labelcode;
                string commoditycode;
                if ("dingjian_13".Equals(barcodeStyle))
                {
                    labelcode = "29";
                    commoditycode = "02";
                }
                else
                {
                    labelcode = "29"; 
                    commoditycode = "46";
                }
                foreach (PluMessageEntity p in pluMessageEntities)
                {
                    sdk.AddData(p.plu, p.commodityName, p.price, p.indate, p.tare, p.barcode,p.type,labelcode,commoditycode);
                }
                sdk.ExecTask();
                sdk.FinalizeSDK();
                sendMessage("PLU_SYNCED", 0);
                }
                catch (Exception et)
                {
                    // Any exception from the steps above, including a null record list at Count,
                    // is logged and reported to the page as SOCKET_ERR.
                    logger.Info("SyncCommoditytoBarcodeScale异常>>" + et.Message + et.StackTrace);
                    sendMessage("SOCKET_ERR", 0);
                }
            });
        }

        /// <summary>
        /// Synchronous variant that sends no page statuses. It returns true only when every step
        /// through FinalizeSDK finishes without an exception, and false when GetDeviceInfo fails or
        /// anything throws. The address parse sits outside the try and throws to the caller.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            bool isSuccess = false;
            IPAddress iPAddress = IPAddress.Parse(ss.deviceInstance.ipaddress);
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;
            String barcodeStyle = ss.deviceInstance.barcodestyle;
            try
            {

                logger.Info("开始打开socket");
                string tempPath = Application.StartupPath + "\\temp\\" + Guid.NewGuid().ToString();
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                QuanotraUtils sdk = new QuanotraUtils();
                sdk.TaskPath = tempPath;
                sdk.ip = iPAddress.ToString();
                string guid = Guid.NewGuid().ToString();
                sdk.BuildTask(guid);
                if (!sdk.GetDeviceInfo())
                {
                    return false; 
                }
                if (clear == 1)
                {
                    logger.Info("开始清除PLU数据");
                    sdk.ClearPLU();
                    logger.Info("清除PLU数据完毕");
                }

                sdk.BuildData();
                logger.Info("开始同步PLU数据");
                string labelcode;
                string commoditycode;
                // Here "0501" also selects "02", while the string overload maps "0501" to "46".
                // The same style can therefore give different codes depending on the entry point.
                if ("dingjian_13".Equals(barcodeStyle) || "0501".Equals(barcodeStyle))
                {
                    labelcode = "29";
                    commoditycode = "02";
                }
                else
                {
                    labelcode = "29";
                    commoditycode = "46";
                }
                // The whole list goes in one call, not one AddData per record as in the string
                // overload.
                sdk.AddData(pluMessageEntities,labelcode,commoditycode);
                sdk.ExecTask();
                sdk.FinalizeSDK();
                isSuccess = true;
            }
            catch (Exception et)
            {
                logger.Info("SyncCommoditytoBarcodeScale异常>>" + et.Message + et.StackTrace);
            }
            return isSuccess;
        }
    }
}
