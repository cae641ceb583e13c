/*
 * Resets the barcode scale setting by clearing both barcodeScale and barcodeStyle on the first
 * ContextEntity row and saving it; no in-memory device is touched. The callback receives SUCCESS
 * or Failed once.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Components
{
    /// <summary>条码秤</summary>
    public class BarcodeScale : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                using (var db = SugarDao.Instance)
                {
                    if (db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name))
                    {
                        var ctx = db.Queryable<ContextEntity>().First();
                        if (ctx != null)
                        {
                            ctx.barcodeScale = null;
                            // Clearing barcodeStyle too means no barcode style stays saved once
                            // the scale setting is removed.
                            ctx.barcodeStyle = null;
                            DBUtils.Instance.DbManager.SaveOrUpdate<ContextEntity>(ctx);
                        }
                    }
                }

                // SUCCESS is also returned when the table or its first row does not exist and
                // nothing was changed.
                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置条码秤成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置条码秤失败";
                
                // Any database failure lands here, is logged, and gives Failed.
                logger.Error("ResetBarcodeScale err", e);
            }

            p?.Invoke(ret);
        }
    }
}
