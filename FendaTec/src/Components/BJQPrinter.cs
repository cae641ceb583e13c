/*
 * Resets the price-tag printer setting: clears BJQprint on the first ContextEntity row, saves that
 * row, and drops the in-memory state held by BJQPrinterManager, then reports success or failure to
 * the callback.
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
    public class BJQPrinter : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// p receives one ResponseEntity whose code is SUCCESS or Failed; it is called once on
        /// either path, and a null p is skipped.
        /// </summary>
        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                using (var db = SugarDao.Instance)
                {
                    // When the ContextEntity table or its first row is missing, nothing changes
                    // and SUCCESS is still returned.
                    if (db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name))
                    {
                        var ctx = db.Queryable<ContextEntity>().First();
                        if (ctx != null)
                        {
                            ctx.BJQprint = null;
                            DBUtils.Instance.DbManager.SaveOrUpdate<ContextEntity>(ctx);

                            // 关闭
                            BJQPrinterManager.Instance.Init = false;
                            // Init is set false and the config and driver references dropped, so
                            // the manager keeps no printer objects after the reset.
                            BJQPrinterManager.Instance.PrinterConfigEntity = null;
                            BJQPrinterManager.Instance.DriveBJQPrinter = null;
                        }
                    }
                }

                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置标价签打印机成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置标价签打印机失败";

                logger.Error("ResetBJQPrinter err", e);
            }

            p?.Invoke(ret);
        }
    }
}
