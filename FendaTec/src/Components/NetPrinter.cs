/*
 * Resets the network printer setting by setting NetPrintSetting to null on the first ContextEntity
 * row and saving it, then reports the outcome to the callback.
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
    /// <summary>
    /// 网口打印机
    /// </summary>
    public class NetPrinter : IReset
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
                        // Only the first row is read; when the table or row is missing nothing is
                        // saved and SUCCESS is still returned.
                        var ctx = db.Queryable<ContextEntity>().First();
                        if (ctx != null)
                        {
                            ctx.NetPrintSetting = null;
                            DBUtils.Instance.DbManager.SaveOrUpdate<ContextEntity>(ctx);
                        }
                    }
                }

                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置网口打印机成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置网口打印机失败";
                
                // Any database failure is logged and turns the result into Failed.
                logger.Error("ResetNetPrinter err", e);
            }

            p?.Invoke(ret);
        }
    }
}
