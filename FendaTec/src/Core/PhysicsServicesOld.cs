/*
 * Background device setup driven by stored configuration instead of device lists: one
 * PrinterConfigEntity row, two JSON printer configs from CacheManager and one customer display
 * row. Each config that is present goes to its setter with an empty callback, so results are not
 * acted on here. The display port is probed by opening and closing it, and on success it is handed
 * to CustomerShowManager.
 */
using log4net;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Reflection;
using System.Threading.Tasks;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Core
{
    class PhysicsServicesOld: IPhysicsServices
    {
      private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns at once; setup runs on a separate task.
        /// </summary>
        public void InitPhyicsServices()
        {
            Task.Factory.StartNew(InitPrinterManangerAsync);
        }

        private void InitPrinterManangerAsync()
        {

            try
            {
                PrinterConfigEntity printerconfig;
                string gPrinter = string.Empty;
                string bjqPrinter = string.Empty;
                CustomerShowConfigEntity customerShowConfig;
                using (SqlSugarClient db = SugarDao.Instance)
                {
                    // Only the first row is used; the null check below skips printer setup when no
                    // row comes back.
                    printerconfig = db.Queryable<PrinterConfigEntity>().First();
                    // The as-cast yields null for a non-string cache value, and the IsNullOrEmpty
                    // check then skips that printer.
                    gPrinter = CacheManager.GetGprint() as string;
                    bjqPrinter = CacheManager.GetBJQprint();
                    customerShowConfig = db.Queryable<CustomerShowConfigEntity>().First();
                }
               
                if (printerconfig != null)
                {
                    PrinterSetter printerSetter = new PrinterSetter();
                    printerSetter.SetPrinter(printerconfig, (object rs) =>
                    {

                    });
                }
            

                if (!string.IsNullOrEmpty(gPrinter))
                {
                    // The cached value is parsed as JSON; malformed text throws into the outer
                    // catch and skips the display setup as well.
                    PrinterConfigEntity gprinterConfg = JsonConvert.DeserializeObject<PrinterConfigEntity>(gPrinter);

                    GPrinterSetter gprinterSet = new GPrinterSetter();
                    gprinterSet.setPrinter(gprinterConfg, (object result) =>
                    {
                    });

                }

                if (!string.IsNullOrEmpty(bjqPrinter))
                {
                    PrinterConfigEntity bjqPrinterConfg = JsonConvert.DeserializeObject< PrinterConfigEntity>(bjqPrinter);

                    BJQPrinterSetter bjqPrinterSet = new BJQPrinterSetter();
                    bjqPrinterSet.setPrinter(bjqPrinterConfg, (object result) =>
                    {
                    });

                }

                if (customerShowConfig != null)
                {
                    serialPort customerShow = new serialPort( customerShowConfig.port, customerShowConfig.intBaud);
                    logger.Info("SetCustomerShow: port =" + customerShowConfig.port + "baud:" + customerShowConfig.intBaud);
                    customerShow.init();
                    // intBaud is parsed with int.Parse, so a non-numeric value throws into the
                    // outer catch.
                    if (customerShow.Open(customerShowConfig.port, int.Parse(customerShowConfig.intBaud)))
                    {
                        // On success the probe port is closed and handed over; a failed open
                        // changes no stored setting.
                        customerShow.Close();
                        CustomerShowManager.Instance.Init = true;
                        CustomerShowManager.Instance.SerialPort = customerShow;
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged and not rethrown, so the task completes normally.
                logger.Error("InitPrinterManangerAsync err", e);
            }
          
        }
    }
}
