/*
 * Resets the customer display by dropping the whole CustomerShowConfigEntity table and shutting
 * down the serial port held by CustomerShowManager. The callback receives SUCCESS or Failed once.
 */
using log4net;
using System;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Enums;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    /// <summary>
    /// 客显
    /// </summary>
    public class CustomerShow : IReset
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Reset(Action<dynamic> p)
        {
            ResponseEntity ret = new ResponseEntity();
            try
            {
                using (var db = SugarDao.Instance)
                {
                    if (db.DbMaintenance.IsAnyTable(typeof(CustomerShowConfigEntity).Name))
                    {
                        // This removes the entire config table rather than clearing one field on
                        // ContextEntity.
                        db.DbMaintenance.DropTable(typeof(CustomerShowConfigEntity).Name);

                        // The manager is changed only when the table existed; without the table
                        // the port is left as it is and SUCCESS is still reported.
                        CustomerShowManager.Instance.Init = false;
                        // The port is closed after the table is dropped, so if Close throws the
                        // table is already gone while the result is Failed.
                        CustomerShowManager.Instance.SerialPort.Close();
                        CustomerShowManager.Instance.SerialPort = null;
                    }
                }

                ret.code = ResponseCode.SUCCESS;
                ret.msg = "重置客显成功";
            }
            catch (Exception e)
            {
                ret.code = ResponseCode.Failed;
                ret.msg = "重置客显失败";
                
                logger.Error("ResetCustomerShow err", e);
            }

            p?.Invoke(ret);
        }
    }
}
