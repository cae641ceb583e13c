/*
 * Creates a DrivePrinterImpact for a chosen printer name, registers it with the PrinterManager
 * singleton and reports the outcome to an optional callback as a ResponseEntity. The
 * PrinterConfigEntity overload makes the new printer the manager's single driver printer and marks
 * the manager initialised with the Drive printer type. The DeviceInstance methods name the printer
 * by the device's port and add it to PrinterList instead. In each method a null argument or a
 * constructor exception yields a Failed code, and the isImpact value passed to this class's
 * constructor is copied onto every printer it creates.
 */
using log4net;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Models;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Printers
{
    public class ImpactPrinterSetter
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Rebuilt at the start of each call; it holds the result handed to the callback.
        /// </summary>
        private ResponseEntity responseEntity;
        private Boolean isImpact = false;

        public ImpactPrinterSetter(Boolean isimpact)
        {
            this.isImpact = isimpact;
        }

        internal void SetDrivePrinterSetter(PrinterConfigEntity printerConfigEntity, Action<Object> webCallback)
        {
            responseEntity = new ResponseEntity();
            if (printerConfigEntity != null)
            {
                // Stored before the printer is built, so the manager keeps the configuration even
                // if construction throws below.
                PrinterManager.Instance.PrinterConfigEntity = printerConfigEntity;
                try
                {
                    // Construction reads page settings from the named printer, which can throw,
                    // for example when no printer with that name is installed, hence the try.
                    DrivePrinterImpact drivePrinterImpact = new DrivePrinterImpact(printerConfigEntity.printerName);
                    drivePrinterImpact.printerName = printerConfigEntity.printerName;
                    drivePrinterImpact.isImpact = isImpact;
                    PrinterManager.Instance.Init = true;
                    PrinterManager.Instance.PrinterTypeEnum = Enums.PrinterTypeEnum.Drive;
                    PrinterManager.Instance.DrivePrinterImpact = drivePrinterImpact;
                    PrinterManager.Instance.PrinterConfigEntity = printerConfigEntity;
                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "打印机设置成功";
                }
                catch (Exception e)
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "驱动打印出错";
                    logger.Error("drive print err", e);
                }
            }
            else
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";

            }
            if (webCallback != null && webCallback != null) webCallback(responseEntity);

        }
        internal void SetDrivePrinterSetter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            responseEntity = new ResponseEntity();
            if (deviceInstance != null)
            {
                // Stored before the try, so the manager keeps the device even if creating its
                // printer fails.
                PrinterManager.Instance.DeviceInstance = deviceInstance;
                try
                {
                    DrivePrinterImpact drivePrinterImpact = new DrivePrinterImpact(deviceInstance.port);
                    drivePrinterImpact.printerName = deviceInstance.port;
                    drivePrinterImpact.isImpact = isImpact;
                    drivePrinterImpact.deviceInstance = deviceInstance;
                    // Each successful call appends a new printer object to the list.
                    PrinterManager.Instance.PrinterList.Add(drivePrinterImpact);
                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "打印机设置成功";
                }
                catch (Exception e)
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "驱动打印出错";
                    logger.Error("drive print err", e);
                }
            }
            else
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";

            }
            if (webCallback != null && webCallback != null) webCallback(responseEntity);

        }

        /// <summary>
        /// Performs the same steps as the DeviceInstance overload of SetDrivePrinterSetter: it
        /// creates a printer named by the device's port and appends it to PrinterList.
        /// </summary>
        internal void initDrivePrinterSetter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            responseEntity = new ResponseEntity();
            if (deviceInstance != null)
            {
                PrinterManager.Instance.DeviceInstance = deviceInstance;
                try
                {
                    DrivePrinterImpact drivePrinterImpact = new DrivePrinterImpact(deviceInstance.port);
                    drivePrinterImpact.printerName = deviceInstance.port;
                    drivePrinterImpact.isImpact = isImpact;
                    drivePrinterImpact.deviceInstance = deviceInstance;
                    PrinterManager.Instance.PrinterList.Add(drivePrinterImpact);
                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "打印机设置成功";
                }
                catch (Exception e)
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "驱动打印出错";
                    logger.Error("drive print err", e);
                }
            }
            else
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";

            }
            if (webCallback != null) webCallback(responseEntity);

        }
    }
}
