/*
 * Sends a list of PLU records to one networked barcode scale on a background task and reports
 * progress to the front end through the named callback syncCommoditytoBarcodeScaleCallBack. The
 * JSON argument carries the scale IP, the records and a clean flag, and cached scale settings pick
 * the index passed to ExecTask. A successful run reports PLU_CLEANING (only when cleaning),
 * PLU_SYNCING, then PLU_SYNCED; a failed connect reports SOCKET_NO_OPEN, and an exception inside
 * the try reports SOCKET_ERR.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Dao.Contexts;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class ACS_TM_dezhong : CounterScaleCancelableBlz, ICounterScales
    {
        private static ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);


        public Task SyncCommoditytoBarcodeScale(string s)
        {
            // Cancelling the shared token before the task starts keeps it from running; the body
            // never checks the token.
            return Task.Factory.StartNew((ss) =>
            {
                var entity = JsonConvert.DeserializeObject<SyncScaleVM>(ss as string);

                // Parsing happens outside the try, so a malformed IP or JSON faults the returned
                // task and sends no callback.
                var ip = IPAddress.Parse(entity.ip);

                var pluMessageEntityList = entity.pluMessageEntityList;

                var isClean = entity.clean;

                dynamic Settings = JsonConvert.DeserializeObject(CacheManager.GetBarcodeScale());

                string barcodeStyle = Settings.barcodeStyle_dezhong;

                // Every call in this method passes 0 as point.
                Action<string, int> updateCallback = (syncScaleStatus, point) =>
                {
                    var o = new SyncScaleEntity
                    {
                        status = syncScaleStatus,
                        point = point
                    };
                    CefCoreServices.Engine
                        .ExecuteCallback("syncCommoditytoBarcodeScaleCallBack", JsonConvert.SerializeObject(o));
                };
                try
                {
                    logger.Info("开始打开socket");
                    var rls = new RLSscaleUtils { ip = ip.ToString() };
                    if (!rls.ConnectEx())
                    {
                        // The connection is closed even though the connect failed.
                        rls.CloseConnect();
                        updateCallback("SOCKET_NO_OPEN", 0);
                        return;
                    }

                    // Only a clean value of exactly 1 clears existing PLUs.
                    if (isClean == 1)
                    {
                        logger.Info("开始清除PLU数据");
                        updateCallback("PLU_CLEANING", 0);
                        rls.ClearPLU();
                        logger.Info("清除PLU数据完毕");
                    }
                    updateCallback("PLU_SYNCING", 0);
                    logger.Info("开始同步PLU数据");
                    // A barcodeStyle_dezhong setting equal to this string gives index 2; any other
                    // value, including a missing one, gives 69.
                    int index = "F220W500E520C100".Equals(barcodeStyle) ? 2 : 69;
                    rls.ExecTask(pluMessageEntityList, index);
                    rls.CloseConnect();
                    updateCallback("PLU_SYNCED", 0);
                }
                catch (System.Exception ex)
                {
                    logger.Error("SyncCommoditytoBarcodeScale ACS_TM_RLSscale异常>>" + ex.Message + ex.StackTrace);
                    // The exception is logged and not rethrown, so the task still completes
                    // normally.
                    updateCallback("SOCKET_ERR", 0);
                }
            }, s, _CancellationTokenSource.Token);

        }
    }
}
