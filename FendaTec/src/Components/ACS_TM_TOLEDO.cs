/*
 * Pushes PLU records to a scale through ToledoUtils on port 3001. The string overload runs on a
 * thread-pool thread and reports to the embedded browser page; the other overload runs
 * synchronously and returns true or false. Each run gets its own GUID-named temp folder as the
 * task path, then runs BuildData, one AddData per record, the ClearData flag, BuildTask with a
 * fresh GUID and ExecuteTaskInFile. The outcome comes from QueryTask alone; a false return from
 * ExecuteTaskInFile is only logged.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class ACS_TM_TOLEDO : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// After SOCKET_OPENING, the only status sent is PLU_SYNCED or SOCKET_ERR, decided by
        /// QueryTask or an exception. The page gets no cleaning or progress updates.
        /// </summary>
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_dahua(" + ss + ")");
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
            // Parsed outside the work item, so a malformed address throws to the caller instead of
            // producing SOCKET_ERR.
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

            ThreadPool.QueueUserWorkItem(state =>
            {
              try
              {
                sendMessage("SOCKET_OPENING", 0);
                string tempPath = Application.StartupPath + "\\temp\\" + Guid.NewGuid().ToString();
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                string guid = Guid.NewGuid().ToString();
                ToledoUtils toledo = new ToledoUtils();
                toledo.ip = iPAddress.ToString();
                // The port is passed as a string and is the same for every scale of this type.
                toledo.port = "3001";
                toledo.TaskPath = tempPath;
                toledo.BuildData();

                foreach (PluMessageEntity p in pluMessageEntities)
                {
                    toledo.AddData(p.plu, p.commodityName, p.price, p.indate, p.tare, p.barcode,p.type);
                }
                // Only a clean value of exactly 1 sets ClearData; 0, 2 or any other value leaves
                // it false. The flag is assigned after the records are added and before BuildTask.
                if (clear == 1)
                {
                    toledo.ClearData = true;
                }
                else
                {
                    toledo.ClearData = false;
                }
                toledo.BuildTask(guid);
                // A failure here is logged but does not end the run; QueryTask still decides the
                // status.
                if (!toledo.ExecuteTaskInFile(false))
                {
                    logger.Error("TOLEDO:Call ExecuteTaskInFile Error");
                }
                if (toledo.QueryTask())
                {
                    sendMessage("PLU_SYNCED", 0);

                }
                else
                {
                    // Any false from QueryTask is reported as SOCKET_ERR, whatever the cause.
                    sendMessage("SOCKET_ERR", 0);
                }
              }
              catch (Exception et)
              {
                  // Exceptions, such as a null record list, are logged at Error level and also
                  // reach the page as SOCKET_ERR.
                  logger.Error("SyncCommoditytoBarcodeScale异常>>" + et.Message + et.StackTrace);
                  sendMessage("SOCKET_ERR", 0);
              }

            });
        }

        /// <summary>
        /// Synchronous variant with no page statuses: it returns QueryTask's result, or false if
        /// any step throws. Unlike the string overload, it applies the device instance's barcode
        /// style before BuildData. The address parse sits outside the try and throws to the caller.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            bool isSuccess = false;
            IPAddress iPAddress = IPAddress.Parse(ss.deviceInstance.ipaddress);
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;
            try
            {
                logger.Info("开始打开socket");
                string tempPath = Application.StartupPath + "\\temp\\" + Guid.NewGuid().ToString();
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                string guid = Guid.NewGuid().ToString();
                ToledoUtils toledo = new ToledoUtils();
                toledo.ip = iPAddress.ToString();
                toledo.port = "3001";
                toledo.TaskPath = tempPath;
                //TOLEDO 和大华条码格式是一致，但是名字不一样，所以需要转换下
                toledo.ChangeBarcodeStyle(ss.deviceInstance.barcodestyle);
                toledo.BuildData();

                foreach (PluMessageEntity p in pluMessageEntities)
                {
                    toledo.AddData(p.plu, p.commodityName, p.price, p.indate, p.tare, p.barcode,p.type);
                }
                if (clear == 1)
                {
                    toledo.ClearData = true;
                }
                else
                {
                    toledo.ClearData = false;
                }
                toledo.BuildTask(guid);
                if (!toledo.ExecuteTaskInFile(false))
                {
                    logger.Error("TOLEDO:Call ExecuteTaskInFile Error");
                }
                // isSuccess stays false on every other path, including an exception thrown by
                // QueryTask itself.
                if (toledo.QueryTask())
                {
                    isSuccess = true;
                    logger.Info("同步完成");
                }else
                {
                    logger.Info("同步失败");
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
