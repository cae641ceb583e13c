/*
 * Background device setup that reads device records through IDeviceInstanceManager and picks a
 * printer driver class for each device by reflection. Each enabled receipt, label and buyer
 * printer gets a PrinterDevice registered on the root container. SetDevice reports a bool, and
 * false disables the record and disposes that registration. A separate task only logs the USB
 * printers it finds, and the first enabled customer display is probed and handed to
 * CustomerShowManager.
 */
using log4net;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core.Container;
using FendaTec.Dao;
using FendaTec.Device;
using FendaTec.Enums;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Core
{
    class PhysicsServicesNew : BasicModule, IPhysicsServices
    {
      private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns at once; setup runs on its own task and reports only through the log.
        /// </summary>
        public void InitPhyicsServices()
        {
            Task.Factory.StartNew(InitPrinterManangerAsync);
        }

        private void InitPrinterManangerAsync()
        {
          try
          {
            // USB enumeration runs on its own task with its own catch, so a failure there is
            // logged without stopping printer setup.
            Task.Factory.StartNew(() =>
            {
              try
              {
                PrintServices.UsbPrinterHelper.FindUSBPrinter().ForEach(i =>
                {
                  logger.Info($"usb打印机:{i}");
                });
              }
              catch (Exception e)
              {
                logger.Error("获取usb设备异常", e);
              }
            });
            // The same manager instance supplies all four lists and also saves disabled devices
            // from the callbacks.
            var manager = RootFac.Root.GetService<IDeviceInstanceManager>();
            List<DeviceInstance> devList_printer = manager.GetDeviceList("0", "1");
            List<DeviceInstance> devList_printer_Label = manager.GetDeviceList("1", "1");
            List<DeviceInstance> devList_printer_buyer = manager.GetDeviceList("2", "1");
            List<DeviceInstance> devList_customerShow = manager.GetDeviceList("5", "1");
            if (devList_printer != null)
            {
              devList_printer.ForEach((DeviceInstance device) =>
            {
              // Driver type name is the link-type enum name followed by the device enum name,
              // under FendaTec.Device. A non-numeric setting makes int.Parse throw, and the outer
              // catch then ends setup for every remaining device.
              var des = ((DeviceEnums)int.Parse(device.devicetype)).ToString();
              // If the composed name matches no class, GetType returns null and
              // Activator.CreateInstance throws, which ends the remaining setup through the outer
              // catch.
              var linkType = ((PrinterTypeEnum)int.Parse(device.linktype)).ToString() ?? "";
              var drivertype = Assembly.GetExecutingAssembly().GetType("FendaTec.Device." + linkType + des);
              var printerDevicce = Activator.CreateInstance(drivertype) as PrinterDevice;
              // Each device gets its own registration; the returned container is captured by the
              // callback so that a failed device can be disposed alone.
              var container= RootFac.Root.Register<PrinterDevice>(printerDevicce);
              // The callback casts p to bool, so SetDevice has to pass a boxed bool.
              container.GetService<PrinterDevice>().SetDevice(device, (object p) =>
              {
                // Only false is handled; on true the driver stays registered and the record is
                // left as it is.
                if (!(bool)p)
                {
                  logger.Info($"{device.name} 打印机设置失败");
                  device.isopen = "0";
                  // EditDevice stores the changed isopen value through the same manager that
                  // produced the list.
                  manager.EditDevice(device);
                  container.Dispose();
                }
              });

              });
            }
            if (devList_printer_Label != null)
            {
              // Label printers use the same reflective driver lookup and failure handling as the
              // first list.
              devList_printer_Label.ForEach((DeviceInstance device) =>
              {
                var des = ((DeviceEnums)int.Parse(device.devicetype)).ToString();
                var linkType = ((PrinterTypeEnum)int.Parse(device.linktype)).ToString() ?? "";
                var drivertype = Assembly.GetExecutingAssembly().GetType("FendaTec.Device." + linkType + des);
                var printerDevicce = Activator.CreateInstance(drivertype) as PrinterDevice;
                var container = RootFac.Root.Register<PrinterDevice>(printerDevicce);
                container.GetService<PrinterDevice>().SetDevice(device, (object p) =>
                {
                  if (!(bool)p)
                  {
                    logger.Info($"{device.name} 打印机设置失败");
                    device.isopen = "0";
                    manager.EditDevice(device);
                    container.Dispose();
                  }
                });
              });
            }

            if (devList_printer_buyer != null)
            {
              // Buyer printers repeat that lookup and failure handling.
              devList_printer_buyer.ForEach((DeviceInstance device) =>
              {
                var des = ((DeviceEnums)int.Parse(device.devicetype)).ToString();
                var linkType = ((PrinterTypeEnum)int.Parse(device.linktype)).ToString() ?? "";
                var drivertype = Assembly.GetExecutingAssembly().GetType("FendaTec.Device." + linkType + des);
                var printerDevicce = Activator.CreateInstance(drivertype) as PrinterDevice;
                var container = RootFac.Root.Register<PrinterDevice>(printerDevicce);
                container.GetService<PrinterDevice>().SetDevice(device, (object p) =>
                {
                  if (!(bool)p)
                  {
                    logger.Info($"{device.name} 打印机设置失败");
                    device.isopen = "0";
                    manager.EditDevice(device);
                    container.Dispose();
                  }
                });
              });
            }
            // Unlike the printers, the display record is saved directly through DbManager rather
            // than through the manager.
            if (devList_customerShow != null && devList_customerShow.Count > 0)
            {
              serialPort customerShow = new serialPort( devList_customerShow[0].port, devList_customerShow[0].baudrate);
              customerShow.init();
              using (SqlSugarClient db = SugarDao.Instance)
              {
                DbManager db1 = DBUtils.Instance.DbManager;
                // baudrate is parsed here, and a non-numeric value throws into the outer catch.
                if (customerShow.Open(devList_customerShow[0].port, int.Parse(devList_customerShow[0].baudrate)))
                {
                  // The probe port is closed before the command string is written and the object
                  // is handed to CustomerShowManager.
                  customerShow.Close();
                  customerShow.CustomerWrite("1B40"); //初始化
                  logger.Info("串口关闭" + customerShow.port);
                  CustomerShowManager.Instance.Init = true;
                  CustomerShowManager.Instance.SerialPort = customerShow;
                }
                else
                {
                    // A failed open stores the display record with isopen "0".
                    devList_customerShow[0].isopen = "0";
                    db1.SaveOrUpdate(devList_customerShow[0]);
                }
              }

             
            }
          }
          catch (Exception e)
          {
            // Catches failures from the lookups and the per-device loops, but not from the USB
            // task, which has its own handler.
            logger.Error("InitPrinterManangerAsync err", e);
          }

        }
    }
}
