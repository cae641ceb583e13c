/*
 * Implements the counter-scale interface without talking to any device. The string overload parses
 * the JSON request, its IP address and its clean flag and builds a status callback, but the work
 * item it queues returns at once, so the page gets no status. A malformed address still throws
 * from IPAddress.Parse before anything is queued. The BarcodeScaleVM overload returns false for
 * every input.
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
    public class ACS_TM_DhScalePlu : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void SyncCommoditytoBarcodeScale(string ss)
        {
            logger.Info("syncCommoditytoBarcodeScale_dahua(" + ss + ")");
            SyncScaleVM syncScaleVM = JsonConvert.DeserializeObject<SyncScaleVM>(ss);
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
                return;
            });

        }

        /// <summary>
        /// Callers that check this result will treat every sync to this scale type as failed.
        /// </summary>
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            return false;

        }
    }
}
