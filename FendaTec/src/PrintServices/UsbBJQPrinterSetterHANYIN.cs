/*
 * Registers USB printers of device type "2" so that later print calls can find them. Each entry
 * point takes the device name, resolves it to a device path, opens a handle through
 * UsbPrinterHelper, wraps that handle in a UsbBJQPrinterHANYIN, and appends the wrapper to
 * PrinterManager.Instance.BJQprinterList. SetUsbBJQPrinter and EditUsbBJQPrinter first count rows
 * in the DeviceInstance table to refuse a name that is already taken; InitUsbBJQPrinter skips that
 * check. Every call reports its outcome exactly once to the supplied callback as a ResponseEntity.
 * On success, the caller's DeviceInstance has its devicehandle overwritten with the handle's text.
 */
using log4net;
using System;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.PrintServices
{
    class UsbBJQPrinterSetterHANYIN
    {
        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The result and the callback are fields, but each call replaces both at its start, so an
        /// instance only ever reports on the call it is currently running.
        /// </summary>
        ResponseEntity responseEntity;
        private Action<Object> listener;


        /// <summary>
        /// This method adds a new printer. It fails on null input or on a name already stored.
        /// Otherwise it opens the handle, sends a test label, and then registers the wrapper.
        /// </summary>
        internal void SetUsbBJQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            this.listener = webCallback;
            responseEntity = new ResponseEntity();

            // The DAO is disposed when this block ends, including when the method returns early
            // after a failed open.
            using (var db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {
                    int device_num = 0;

                    try
                    {
                        // This counts the stored rows that have the same devicename, device type
                        // "2" and link type "0". If the query throws, the error is logged and
                        // device_num stays 0, so the add goes ahead as if there were no match.
                        device_num = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.devicetype == "2" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("search usbprinter err", ex);
                    }

                    // Any match rejects the add. For example, one stored row with the requested
                    // name gives device_num 1, and the call fails with the "already added"
                    // message.
                    if (device_num < 1)
                    {
                        UsbBJQPrinterHANYIN usbprinter = new UsbBJQPrinterHANYIN();

                        // A handle value of -1 is the only failure result that is tested for.
                        IntPtr intPtr = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));

                        if (intPtr == (IntPtr)(-1))
                        {
                            responseEntity.code = ResponseCode.Failed;
                            responseEntity.msg = "USB打印机设置失败";
                            // The callback runs here and the method returns, so the invoke at the
                            // end of the block is skipped and the caller hears only once.
                            listener?.Invoke(responseEntity);
                            return;
                        }

                        // The caller's DeviceInstance is changed in place, so the handle value
                        // travels with the object the caller already holds.
                        deviceInstance.devicehandle = intPtr.ToString();
                        usbprinter.intPtr = intPtr;
                        usbprinter.deviceInstance = deviceInstance;
                        // The test label is sent before the wrapper is added to the list.
                        usbprinter.printUSBTest(deviceInstance, intPtr);

                        // This method removes no earlier wrapper for the same device, so each
                        // successful call adds one more list entry.
                        PrinterManager.Instance.BJQprinterList.Add(usbprinter);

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
        /// This method registers a printer without a duplicate query and without a test print. Null
        /// input still fails. A failed open reports through the callback and returns early, as in
        /// SetUsbBJQPrinter.
        /// </summary>
        internal void InitUsbBJQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
        {
            this.listener = webCallback;
            responseEntity = new ResponseEntity();

            using (var db = SugarDao.Instance)
            {
                if (deviceInstance != null)
                {

                    UsbBJQPrinterHANYIN usbprinter = new UsbBJQPrinterHANYIN();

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

                    PrinterManager.Instance.BJQprinterList.Add(usbprinter);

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
        /// This method re-registers an edited device. The duplicate count ignores the row whose
        /// guid matches the incoming one, so a device can keep its own name. No test label is
        /// printed on this path.
        /// </summary>
        internal void EditUsbBJQPrinter(DeviceInstance deviceInstance, Action<Object> webCallback)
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
                        // Example: editing device g1, named "P1", while row g2 is also named "P1"
                        // gives a count of 1 and the edit fails. If only g1 holds "P1", the count
                        // is 0 and the edit proceeds.
                        device_num = db.Queryable<DeviceInstance>().Where(it => it.devicename == deviceInstance.devicename && it.guid != deviceInstance.guid && it.devicetype == "2" && it.linktype == "0").Count();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("search usbprinter err", ex);
                    }

                    if (device_num < 1)
                    {
                        UsbBJQPrinterHANYIN usbprinter = new UsbBJQPrinterHANYIN();

                        IntPtr intPtr = UsbPrinterHelper.GetHandle(UsbPrinterHelper.FindPrinterDevicePath(deviceInstance.devicename));

                        if (intPtr == (IntPtr)(-1))
                        {
                            responseEntity.code = ResponseCode.Failed;
                            // The failure messages on this path use the edit wording, but the
                            // success message below is the same one that SetUsbBJQPrinter uses.
                            responseEntity.msg = "USB打印机修改失败";
                            listener?.Invoke(responseEntity);
                            return;
                        }

                        deviceInstance.devicehandle = intPtr.ToString();
                        usbprinter.intPtr = intPtr;
                        usbprinter.deviceInstance = deviceInstance;

                        PrinterManager.Instance.BJQprinterList.Add(usbprinter);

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
