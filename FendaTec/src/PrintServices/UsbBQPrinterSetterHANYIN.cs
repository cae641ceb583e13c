/*
 * Registers USB label printers of device type "1" by wrapping each opened handle in a
 * UsbBQPrinterHANYIN. The wrappers go into PrinterManager.Instance.BQprinterList, the same list
 * that UsbBQPrinter wrappers use. Each call resolves the name to a device path and opens a handle.
 * SetUsbBQPrinter and EditUsbBQPrinter also reject names already stored and send a test label,
 * while InitUsbBQPrinter does neither. The outcome reaches the caller once per call as a
 * ResponseEntity passed to the callback, and a successful open writes the handle's text into the
 * caller's DeviceInstance.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Management.Instrumentation;
using System.Net.Sockets;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class UsbBQPrinterSetterHANYIN
    {
        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each call overwrites both fields first, so they always belong to the call in progress.
        /// </summary>
        ResponseEntity responseEntity;
        private Action<Object> listener;


        /// <summary>
        /// This method adds a printer: null check, duplicate count, open, test label, and then
        /// registration.
        /// </summary>
        internal void SetUsbBQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            logger.Info("开始设置usb标签打印机");
            this.listener = webCallback;
            responseEntity = new ResponseEntity();

            // The DAO is disposed when the block ends, whichever return path is taken.
            using (var db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int device_num = 0;

                    try
                    {
                        // This counts rows with the same name, type "1" and link type "0". If the
                        // query throws, device_num keeps its value of 0 and the add continues.
                        device_num = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.devicetype == "1" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("search usbprinter err", ex);
                    }

                    // A count of 1 or more fails the call with the "already added" message, and no
                    // handle is opened.
                    if (device_num < 1)
                    {
                        UsbBQPrinterHANYIN usbprinter = new UsbBQPrinterHANYIN();
                        logger.Info("deviceInstance.devicename:" + deviceInstance.devicename);
                        // Logging the resolved path before the open separates a lookup result from
                        // an open failure in the log.
                        string devicepath = UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename);
                        logger.Info("devicepath:" + devicepath);

                        IntPtr intPtr = UsbPrinterHelper.GetHandle(devicepath);

                        // -1 is the handle value treated as failure. The callback is invoked here
                        // and the method returns, so the invoke at the end of the block is
                        // skipped.
                        if (intPtr == (IntPtr)(-1))
                        {
                            logger.Info("初始化打印机失败");
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "USB打印机设置失败";
                            listener?.Invoke(responseEntity);
                            return;
                        }

                        logger.Info("初始化打印机成功" + intPtr.ToString());

                        deviceInstance.devicehandle = intPtr.ToString();
                        usbprinter.intPtr = intPtr;
                        usbprinter.deviceInstance = deviceInstance;
                        // The HANYIN test job, which ends each line with CR LF, is sent before
                        // registration.
                        usbprinter.printUSBTest(deviceInstance, intPtr);
                        // The list's count, or the fact that it is null, is logged just before the
                        // add.
                        logger.Info(" PrinterManager.Instance.BQprinterList" + (PrinterManager.Instance.BQprinterList == null ? "BQprinterList=null" : PrinterManager.Instance.BQprinterList.Count.ToString()));

                        // No earlier wrapper for this device is removed here, so repeated
                        // successful calls add repeated entries.
                        PrinterManager.Instance.BQprinterList.Add(usbprinter);

                        responseEntity.code = ResponseCode.SUCCESS;
                        responseEntity.msg = "USB打印机设置成功";

                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "该设备已经添加";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                listener?.Invoke(responseEntity);

            }
        }


        /// <summary>
        /// This method reopens and registers a printer without a duplicate query or a test label.
        /// Null input and a failed open still report failure through the callback.
        /// </summary>
        internal void InitUsbBQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            this.listener = webCallback;
            responseEntity = new ResponseEntity();

            using (var db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {

                    UsbBQPrinterHANYIN usbprinter = new UsbBQPrinterHANYIN();

                    IntPtr intPtr = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));

                    if (intPtr == (IntPtr)(-1))
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "USB打印机设置失败";
                        listener?.Invoke(responseEntity);
                        return;
                    }

                    deviceInstance.devicehandle = intPtr.ToString();
                    usbprinter.intPtr = intPtr;
                    usbprinter.deviceInstance = deviceInstance;

                    PrinterManager.Instance.BQprinterList.Add(usbprinter);

                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "USB打印机设置成功";

                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                listener?.Invoke(responseEntity);

            }
        }

        /// <summary>
        /// This method re-registers an edited device. The duplicate count skips the row whose guid
        /// matches the incoming one. The wrapper is added to the list before the test label is
        /// sent, the reverse of the order in SetUsbBQPrinter.
        /// </summary>
        internal void EditUsbBQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            this.listener = webCallback;
            responseEntity = new ResponseEntity();
            using (var db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int device_num = 0;

                    try
                    {
                        // Example: g1 being renamed to "P2" while g2 already holds "P2" gives a
                        // count of 1 and the edit fails. Keeping g1's own name gives 0.
                        device_num = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.guid != deviceInstance.guid && it.devicetype == "1" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("search usbprinter err", ex);
                    }

                    if (device_num < 1)
                    {
                        UsbBQPrinterHANYIN usbprinter = new UsbBQPrinterHANYIN();

                        IntPtr intPtr = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));

                        if (intPtr == (IntPtr)(-1))
                        {
                            responseEntity.code = ResponseCode.Failed;
                            // This open failure uses the edit message and returns right after
                            // reporting.
                            responseEntity.msg = "USB打印机修改失败";
                            listener?.Invoke(responseEntity);
                            return;
                        }

                        deviceInstance.devicehandle = intPtr.ToString();
                        usbprinter.intPtr = intPtr;
                        usbprinter.deviceInstance = deviceInstance;

                        PrinterManager.Instance.BQprinterList.Add(usbprinter);
                        usbprinter.printUSBTest(deviceInstance, intPtr);

                        responseEntity.code = ResponseCode.SUCCESS;
                        responseEntity.msg = "USB打印机设置成功";

                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "USB打印机修改失败，该设备已经添加";
                    }
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "USB打印机修改失败，参数不能为空";
                }
                listener?.Invoke(responseEntity);

            }
        }


    }
}
