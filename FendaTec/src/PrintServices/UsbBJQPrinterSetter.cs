/*
 * Sets up USB label printers from device records and reports the outcome through a callback. Each
 * entry point finds the device path by its device name and opens a handle through
 * UsbPrinterHelper. A handle of -1 counts as failure. Otherwise the handle is stored both on the
 * record, as a string, and on a new UsbBJQPrinter, which is then added to PrinterManager's
 * BJQprinterList. Setup and edit first refuse a device name already used by another label printer
 * record, and only setup sends a test label.
 */
using log4net;
using SqlSugar;
using System;
using System.Linq;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class UsbBJQPrinterSetter
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reset at the start of each call, so they describe only the most recent request.
        /// </summary>
        private ResponseEntity responseEntity;
        private Action<object> listener;

        public UsbBJQPrinterSetter()
        {

        }
        /// <summary>
        /// Adds a label printer: checks the record, rejects a device name already stored, opens the
        /// handle, prints a test label, registers the printer and reports success.
        /// </summary>
        internal void SetUsbBJQPrinter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            listener = webCallback;
            responseEntity = new ResponseEntity();
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int count = 0;
                    try {
                        // Counts stored records with the same device name, type "2" and link type
                        // "0"; a second request for a name already saved gives count 1 and is
                        // refused.
                        count = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.devicetype == "2" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        // A failed query leaves count at 0, so setup goes on as if the name were
                        // unused.
                        logger.Error("search usbprinter err",ex);
                    }
                    if (count < 1)
                    {
                        UsbBJQPrinter printer = new UsbBJQPrinter();
                        // Looks up the device path for the given device name, then opens a handle
                        // to it.
                        IntPtr handle = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));
                        // On a -1 handle, the callback runs here and the method returns at once,
                        // so the final callback below never runs twice for one call.
                        if (handle== ((IntPtr)(-1)))
                        {
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "USB打印机设置失败";
                            if (listener != null)
                            {
                                listener(responseEntity);
                            }
                            return;
                        }
                        // Stores the handle as a decimal string on the record and as an IntPtr on
                        // the printer, so both refer to the same open device.
                        deviceInstance.devicehandle = handle.ToString();
                        printer.intPtr = handle;
                        printer.deviceInstance = deviceInstance;
                        // The test label is written before the printer is registered, and its
                        // write results are not checked, so a failed write still ends in success.
                        printer.printUSBTest(deviceInstance, handle);
                        PrinterManager.Instance.BJQprinterList.Add(printer);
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
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }


        /// <summary>
        /// Registers a label printer from a record without the duplicate-name check and without a
        /// test label.
        /// </summary>
        internal void InitUsbBJQPrinter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            listener = webCallback;
            responseEntity = new ResponseEntity();
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {

                    UsbBJQPrinter printer = new UsbBJQPrinter();
                    IntPtr handle = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));
                    if (handle == ((IntPtr)(-1)))
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "USB打印机设置失败";
                        if (listener != null)
                        {
                            listener(responseEntity);
                        }
                        return;
                    }
                    deviceInstance.devicehandle = handle.ToString();
                    printer.intPtr = handle;
                    printer.deviceInstance = deviceInstance;
                    PrinterManager.Instance.BJQprinterList.Add(printer);
                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "USB打印机设置成功";
                }
                else
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "参数不能为空";
                }
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }


        /// <summary>
        /// Same as adding but with no test label; the duplicate check ignores the record being
        /// edited, and the failure messages name the edit.
        /// </summary>
        internal void EditUsbBJQPrinter(DeviceInstance deviceInstance,Action<object> webCallback)
        {
            listener = webCallback;
            responseEntity = new ResponseEntity();
            using (SqlSugarClient db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int count = 0;
                    try {
                        // The guid condition leaves the edited record out, so keeping the same
                        // device name passes, and another type "2", link type "0" record with that
                        // name blocks the edit.
                        count = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.guid != deviceInstance.guid && it.devicetype == "2" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("search usbprinter err",ex);
                    }
                    if (count < 1)
                    {
                        UsbBJQPrinter printer = new UsbBJQPrinter();
                        IntPtr handle = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));
                        if (handle == ((IntPtr)(-1)))
                        {
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "USB打印机修改失败";
                            if (listener != null)
                            {
                                listener(responseEntity);
                            }
                            return;
                        }
                        deviceInstance.devicehandle = handle.ToString();
                        printer.intPtr = handle;
                        printer.deviceInstance = deviceInstance;
                        // Adds a new printer object with the new handle; any printer already in
                        // the list for this device is left as it is.
                        PrinterManager.Instance.BJQprinterList.Add(printer);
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
                if (listener != null)
                {
                    listener(responseEntity);
                }
            }
        }
    }
}
