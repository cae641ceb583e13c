/*
 * Pushes a list of PLU records to one barcode scale over the network through RLSscaleUtils and
 * returns whether the push ran to the end. The BarcodeScaleVM overload reads the device IP, clean
 * flag and barcode style, connects, optionally clears the scale's PLU table, then hands the whole
 * list to ExecTask in one call before closing. The string overload does nothing.
 */
using log4net;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Models;

namespace FendaTec.Components
{
    public class ACS_TM_RLSscale : ICounterScales
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public void SyncCommoditytoBarcodeScale(string ss)
        {

        }
        public bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)

        {
            bool res = false;
            // IPAddress.Parse sits outside the try, so a malformed address throws to the caller
            // instead of producing false.
            IPAddress ip = IPAddress.Parse(ss.deviceInstance.ipaddress);
            List<PluMessageEntity> pluMessageEntities = ss.pluMessageEntityList;
            int clear = ss.clean;
            var barcodestyle = ss.deviceInstance.barcodestyle;

            try
            {
                logger.Info("开始打开socket");
                RLSscaleUtils rLSscaleUtils = new RLSscaleUtils();
                rLSscaleUtils.ip = ip.ToString();
                bool isconnect = rLSscaleUtils.ConnectEx();
                // A failed ConnectEx still gets CloseConnect before false is returned.
                if (!isconnect)
                {
                    rLSscaleUtils.CloseConnect();
                    return false;
                }

                //清除PLU数据
                if (clear == 1)
                {
                    // Only a clean value of exactly 1 clears the scale; any other value keeps the
                    // existing PLUs and goes straight to the download.
                    logger.Info("开始清除PLU数据");
                    rLSscaleUtils.ClearPLU();
                    logger.Info("清除PLU数据完毕");
                }
                logger.Info("开始同步PLU数据");


                // Style "0501" selects mode 2; any other style, including null, selects 69.
                int barcodeType = "0501".Equals(ss.deviceInstance.barcodestyle) ? 2 : 69;//模式

                rLSscaleUtils.ExecTask(pluMessageEntities, barcodeType);
                rLSscaleUtils.CloseConnect();
                res = true;

            }
            catch (System.Exception e)
            {
                // Any exception from clearing, syncing or closing is logged here, and res stays
                // false.
                logger.Error("SyncCommoditytoBarcodeScale ACS_TM_RLSscale异常>>" + e.Message + e.StackTrace);
            }

            return res;
        }
    }
}
