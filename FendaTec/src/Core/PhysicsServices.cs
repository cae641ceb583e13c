/*
 * Runs device setup on a background task. It reads the enabled device records for four type codes,
 * asks each printer to initialize, and probes the customer display's serial port. Printer results
 * arrive through callbacks, and a failed init logs the device name and stores the record with
 * isopen "0". Only the first enabled display record is used, and a successful probe hands its port
 * to CustomerShowManager. An exception thrown on the setup path is logged and ends the steps after
 * it.
 */
using log4net;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Device;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Core
{
    class PhysicsServices:IPhysicsServices
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static PhysicsServices _PhysicsServices = null;
        private static readonly object obj = new object();


        public void ProviderEngine()
        {

        }

        /// <summary>
        /// Returns at once; setup runs on a separate task, so callers cannot assume printers or the
        /// display are ready, and errors show up only in the log.
        /// </summary>
        public void InitPhyicsServices()
        {
            Task.Factory.StartNew(InitPrinterManangerAsync);
        }

        private void InitPrinterManangerAsync()
        {
            
            try
            {

                List<DeviceInstance> devList_printer;
                List<DeviceInstance> devList_printer_Label;
                List<DeviceInstance> devList_printer_buyer;
                List<DeviceInstance> devList_customerShow;
                // All four queries share one SqlSugarClient scope; ToList materializes each list
                // so it stays usable after the client is disposed.
                using (SqlSugarClient db = SugarDao.Instance)
                {
                    // Each list holds one devicetype code with isopen "1", so a record saved with
                    // isopen "0" drops out of these queries on the next run.
                    devList_printer = db.Queryable<DeviceInstance>().Where(i => i.devicetype == "0" && i.isopen == "1").ToList();
                    devList_printer_Label = db.Queryable<DeviceInstance>().Where(i => i.devicetype == "1" && i.isopen == "1").ToList();
                    devList_printer_buyer = db.Queryable<DeviceInstance>().Where(i => i.devicetype == "2" && i.isopen == "1").ToList();
                    devList_customerShow = db.Queryable<DeviceInstance>().Where(i => i.devicetype == "5" && i.isopen == "1").ToList();
                    PrinterSetter printerSetter = new PrinterSetter();
                }
               
                if (devList_printer != null)
                {
                    // Each device gets its own PrinterSet, and the callback captures that device
                    // so a failure updates the matching record.
                    devList_printer.ForEach((DeviceInstance deviceInstance) =>
                    {
                        PrinterSet printerSet = new PrinterSet();
                        printerSet.InitPrinter(deviceInstance, (object result) =>
                        {
                            // The callback result is cast to ResponseEntity; only code SUCCESS
                            // counts as initialized, and any other code disables the device.
                            if(((ResponseEntity)result).code== ResponseCode.SUCCESS)
                            {
                                logger.Info("初始化打印机成功");
                            }else
                            {
                                logger.Info($"{deviceInstance.name} 打印机设置失败");
                                using (SqlSugarClient db = SugarDao.Instance)
                                {
                                    DbManager db1 = DBUtils.Instance.DbManager;
                                    // isopen is changed before SaveOrUpdate so that the disabled
                                    // state is what gets stored.
                                    deviceInstance.isopen = "0";
                                    if (deviceInstance != null)
                                    {
                                        db1.SaveOrUpdate(deviceInstance);
                                    }
                                }
                                    
                            }
                        });
                    });
                }

                if (devList_printer_Label != null)
                {
                    // Label printers follow the same per-device init and disable-on-failure path
                    // as the first list.
                    devList_printer_Label.ForEach((DeviceInstance deviceInstance) =>
                    {
                        PrinterSet printerSet = new PrinterSet();
                        printerSet.InitPrinter(deviceInstance, (object result) =>
                        {
                            if (((ResponseEntity)result).code == ResponseCode.SUCCESS)
                            {
                                logger.Info("初始化打印机成功");
                            }
                            else
                            {
                                logger.Info($"{deviceInstance.name} 打印机设置失败");
                                using (SqlSugarClient db = SugarDao.Instance)
                                {
                                    DbManager db1 = DBUtils.Instance.DbManager;
                                    deviceInstance.isopen = "0";
                                    if (deviceInstance != null)
                                    {
                                        db1.SaveOrUpdate(deviceInstance);
                                    }
                                }

                            }
                        });
                    });
                }
                if (devList_printer_buyer != null)
                {
                    // Buyer printers use the same per-device init and failure handling again.
                    devList_printer_buyer.ForEach((DeviceInstance deviceInstance) =>
                    {
                        PrinterSet printerSet = new PrinterSet();
                        printerSet.InitPrinter(deviceInstance, (object result) =>
                        {
                            if (((ResponseEntity)result).code == ResponseCode.SUCCESS)
                            {
                                logger.Info("初始化打印机成功");
                            }
                            else
                            {
                                logger.Info($"{deviceInstance.name} 打印机设置失败");
                                using (SqlSugarClient db = SugarDao.Instance)
                                {
                                    DbManager db1 = DBUtils.Instance.DbManager;
                                    deviceInstance.isopen = "0";
                                    if (deviceInstance != null)
                                    {
                                        db1.SaveOrUpdate(deviceInstance);
                                    }
                                }

                            }
                        });
                    });
                }
                // Only the first enabled display record is opened; any further records are
                // ignored.
                if(devList_customerShow!=null && devList_customerShow.Count > 0)
                {
                    // The record's port and baudrate go to the constructor and again to Open,
                    // where int.Parse of a non-numeric rate throws into the outer catch.
                    serialPort customerShow = new serialPort(devList_customerShow[0].port, devList_customerShow[0].baudrate);
                    customerShow.init();
                    using (SqlSugarClient db = SugarDao.Instance)
                    {
                        DbManager db1 = DBUtils.Instance.DbManager;
                        // Open serves as a probe: on success the port is closed again, the command
                        // string is written, and the serialPort object goes to CustomerShowManager
                        // with Init set.
                        if (customerShow.Open(devList_customerShow[0].port, int.Parse(devList_customerShow[0].baudrate)))
                        {
                            customerShow.Close();
                            customerShow.CustomerWrite("1B40"); //初始化
                            logger.Info("串口关闭" + customerShow.port);
                            CustomerShowManager.Instance.Init = true;
                            CustomerShowManager.Instance.SerialPort = customerShow;
                        }
                        else
                        {
                            // A failed open disables the display record the same way a failed
                            // printer init does.
                            devList_customerShow[0].isopen = "0";
                            db1.SaveOrUpdate(devList_customerShow[0]);
                        }
                    }

                    

                }
            }
            catch(Exception e)
            {
                // The exception is logged and not rethrown, so the task completes normally and no
                // caller sees the failure.
                logger.Error("InitPrinterManangerAsync err", e);
            }
          
        }
    }
}
