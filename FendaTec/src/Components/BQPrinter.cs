/*
 * Resets the label printer: clears gprint on the first ContextEntity row and saves it, then drops
 * GPrinterManager's state, closing the Bluetooth connection first when the printer type is
 * bluetooth. The callback receives SUCCESS or Failed once, whichever path is taken.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class BQPrinter : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                using (var db = SugarDao.Instance)
                {
                    // A missing table or first row leaves everything unchanged but still reports
                    // SUCCESS.
                    if (db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name))
                    {
                        var ctx = db.Queryable<ContextEntity>().First();
                        if (ctx != null)
                        {
                            ctx.gprint = null;
                            DBUtils.Instance.DbManager.SaveOrUpdate<ContextEntity>(ctx);
                            
                            // 关闭
                            GPrinterManager.Instance.Init = false;
                            GPrinterManager.Instance.PrinterConfigEntity = null;
                            // PrinterTypeEnum is compared with the string "bluetooth"; only that
                            // exact lower-case value closes the Bluetooth connection before the
                            // references are dropped.
                            if ("bluetooth".Equals(GPrinterManager.Instance.PrinterTypeEnum))
                            {
                                GPrinterManager.Instance.BluetoothPrinterBQ.closeConnection();
                            }
                            GPrinterManager.Instance.BluetoothDeviceArrayList = null;
                            GPrinterManager.Instance.BluetoothPrinterBQ = null;
                            GPrinterManager.Instance.DriveBQPrinter = null;
                            // PrinterTypeEnum is cleared last, after the check above has used it.
                            GPrinterManager.Instance.PrinterTypeEnum = null;
                        }
                    }
                }

                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置标签打印机成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置标签打印机失败";
                
                // The setting is saved before the manager is torn down, so an exception while
                // closing the Bluetooth link leaves the saved setting already cleared while the
                // remaining references stay set and Failed is returned.
                logger.Error("ResetBQPrinter err", e);
            }

            p?.Invoke(ret);
        }
    }
}
