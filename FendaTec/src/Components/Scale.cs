/*
 * Resets the electronic scale: closes ElectronicBalanceEngine first, then clears the scale field
 * on the first ContextEntity row and saves it, reporting the outcome to the callback.
 */
using log4net;
using System;
using System.Linq;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Models;

namespace FendaTec.Components
{
    /// <summary>电子秤</summary>
    public class Scale : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                // Close runs before any database work and whether or not a saved setting exists;
                // if it throws, the saved setting is left unchanged and Failed is returned.
                ElectronicBalanceEngine.Instance.Close();

                using (var db = SugarDao.Instance)
                {
                    if (db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name))
                    {
                        var ctx = db.Queryable<ContextEntity>().First();
                        if (ctx != null)
                        {
                            ctx.scale = null;
                            DBUtils.Instance.DbManager.SaveOrUpdate<ContextEntity>(ctx);
                        }
                    }
                }

                // SUCCESS also covers the case where the table or its first row is missing.
                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置电子秤成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置电子秤失败";

                logger.Error("ResetScale err", e);
            }

            p?.Invoke(ret);
        }
    }
}
