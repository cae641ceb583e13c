/*
 * Selects a Bluetooth label printer by device name and reports the outcome to a web-side callback
 * through a ResponseEntity. There are two flows. SetBluetoothPrinterSetter keeps a single printer
 * in GPrinterManager and can reuse its connection. setBluethoothPrinter and initBluethoothPrinter
 * instead append a new printer to PrinterManager's list, and only the first of those prints a test
 * label. Each flow scans for nearby devices only when its manager's cached device list is null,
 * then walks that list looking for a matching name. Each entry call overwrites the listener and
 * response fields, so one instance serves one request at a time.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Models;
using FendaTec.PrintServices;

namespace FendaTec.Utils
{
    internal class BluetoothBQPrinterSetter
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the callback passed to the latest entry call; the helper methods deliver their
        /// results through it.
        /// </summary>
        private Action<object> listener;
        /// <summary>
        /// Each entry call creates a new one, and whichever helper reaches an outcome fills it in.
        /// </summary>
        private ResponseEntity responseEntity;
        private DeviceInstance deviceInstance;

        internal void SetBluetoothPrinterSetter(PrinterConfigEntity printerConfigEntity, Action<object> webCallback)
        {
            listener = webCallback;
            responseEntity = new ResponseEntity();
            if(printerConfigEntity != null)
            {
                // The config is stored on the manager before discovery, so it is set even when no
                // matching printer is found.
                GPrinterManager.Instance.PrinterConfigEntity = printerConfigEntity;
                try
                {
                    if (GPrinterManager.Instance.BluetoothDeviceArrayList == null)
                    {
                        getBluetoothDevices();
                    }

                    // If discovery failed, getBluetoothDevices has already sent the failure
                    // through the listener, so this returns without a second callback.
                    if (GPrinterManager.Instance.BluetoothDeviceArrayList == null)
                    {
                        return;
                    }

                    // An empty scan result, or no device with the configured name, leads here and
                    // is reported as the device being unavailable.
                    if (!setBluetooth(printerConfigEntity))
                    {
                        responseEntity.code = ResponseCode.Failed;
                        responseEntity.msg = "该设备不可用";
                        if (listener != null)
                        {
                            listener?.Invoke(responseEntity);
                        }
                    }
                }
                catch (Exception e)
                {
                    // This branch only sets the failure code; no callback is invoked from it.
                    responseEntity.code = ResponseCode.Failed;
                }
                return;
            }
            else
            {
                // A null config is reported straight away, and no discovery is attempted.
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";
                if (listener != null)
                {
                    listener?.Invoke(responseEntity);
                }
            }
        }

        private bool setBluetooth(PrinterConfigEntity printerConfigEntity)
        {
            try
            {
                foreach (InTheHand.Net.Sockets.BluetoothDeviceInfo item in GPrinterManager.Instance.BluetoothDeviceArrayList)
                {
                    // Names are compared with an exact, case-sensitive match against deviceId. The
                    // first match wins and ends the loop.
                    if (item.DeviceName.Equals(printerConfigEntity.deviceId))
                    {
                        BluetoothPrinterBQ bluetoothPrinterBQ;
                        // The existing printer is reused only when the manager is initialised and
                        // its stored MacAddress equals this device's address. Otherwise the old
                        // client is closed and a new printer object takes its place.
                        if (GPrinterManager.Instance.Init && GPrinterManager.Instance.BluetoothPrinterBQ != null)
                        {
                            if (item.DeviceAddress.Equals(GPrinterManager.Instance.BluetoothPrinterBQ.MacAddress))
                            {
                                bluetoothPrinterBQ = GPrinterManager.Instance.BluetoothPrinterBQ;
                            }
                            else
                            {
                                GPrinterManager.Instance.BluetoothPrinterBQ.closeConnection();

                                bluetoothPrinterBQ = new BluetoothPrinterBQ(item);
                            }
                        }else
                        {
                            bluetoothPrinterBQ = new BluetoothPrinterBQ(item);
                        }
                        // Only a printer not already marked as connected is opened; a reused
                        // printer keeps its existing state.
                        if (!bluetoothPrinterBQ.isConnected())
                        {
                            bluetoothPrinterBQ.openConnection();
                        }
                        // The manager's init flag, printer type, printer and config are all
                        // replaced together, so they describe the same device.
                        GPrinterManager.Instance.Init = true;
                        GPrinterManager.Instance.PrinterTypeEnum = printerConfigEntity.printerType;
                        GPrinterManager.Instance.BluetoothPrinterBQ = bluetoothPrinterBQ;
                        GPrinterManager.Instance.PrinterConfigEntity = printerConfigEntity;
                        responseEntity.code = ResponseCode.SUCCESS;
                        responseEntity.msg = "打印机设置成功";
                        if (listener != null)
                        {
                            listener?.Invoke(responseEntity);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as a null DeviceName or a null stored MacAddress, are logged
                // and turned into false, which the caller reports as the device being unavailable.
                logger.Error("setBluetooth err",e);
            }
            return false;
        }

        private  void getBluetoothDevices()
        {
            try
            {
                // The primary radio is put into connectable mode before scanning. Any failure from
                // the radio or the scan goes to the catch and leaves the cached list null.
                InTheHand.Net.Bluetooth.BluetoothRadio bluetoothRadio = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio;
                bluetoothRadio.Mode = InTheHand.Net.Bluetooth.RadioMode.Connectable;
                InTheHand.Net.Sockets.BluetoothClient localBluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();
                Dictionary<string, InTheHand.Net.BluetoothAddress> btlist = new Dictionary<string, InTheHand.Net.BluetoothAddress>();

                // DiscoverDevices runs the scan synchronously. Its result, which may be empty,
                // becomes the cached list that later calls reuse without scanning again.
                InTheHand.Net.Sockets.BluetoothDeviceInfo[] peerDevices = localBluetoothClient.DiscoverDevices();
                List<InTheHand.Net.Sockets.BluetoothDeviceInfo> bluetoothDeviceInfos = new List<InTheHand.Net.Sockets.BluetoothDeviceInfo>(peerDevices);
                GPrinterManager.Instance.BluetoothDeviceArrayList = bluetoothDeviceInfos;
            }
            catch (Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "该设备不可用";
                if (listener != null)
                {
                    listener?.Invoke(responseEntity);
                }
            }
        }

        internal void setBluethoothPrinter(DeviceInstance deviceInstance, Action<object> webCallback)
        {
            // Both branches set the listener and a new response before any callback, so a null
            // device is also reported through the callback passed in.
            if (deviceInstance != null)
            {
                listener = webCallback;
                this.deviceInstance = deviceInstance;
                responseEntity = new ResponseEntity();
                if (PrinterManager.Instance.BluetoothDeviceArrayList == null)
                {
                    getBluetoothDevice();
                }
                if (PrinterManager.Instance.BluetoothDeviceArrayList == null)
                {
                    return;
                }

                // This passes the default isedit of true, so a matching printer prints a test
                // label before it is added to the list.
                if (!setBluetooth(deviceInstance))
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "该设备不可用";
                    if (listener != null)
                    {
                        listener?.Invoke(responseEntity);
                    }
                }
            }
            else
            {
                listener = webCallback;
                responseEntity = new ResponseEntity();
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";
                if (listener != null)
                {
                    listener?.Invoke(responseEntity);
                }
            }
        }

        internal void initBluethoothPrinter(DeviceInstance deviceInstance, Action<object> webCallback)
        {
            if (deviceInstance != null)
            {
                listener = webCallback;
                this.deviceInstance = deviceInstance;
                responseEntity = new ResponseEntity();
                if (PrinterManager.Instance.BluetoothDeviceArrayList == null)
                {
                    getBluetoothDevice();
                }
                if (PrinterManager.Instance.BluetoothDeviceArrayList == null)
                {
                    return;
                }

                // Passing isedit false registers the printer without printing a test label;
                // otherwise this behaves the same as setBluethoothPrinter.
                if (!setBluetooth(deviceInstance,false))
                {
                    responseEntity.code = ResponseCode.Failed;
                    responseEntity.msg = "该设备不可用";
                    if (listener != null)
                    {
                        listener?.Invoke(responseEntity);
                    }
                }
            }
            else
            {
                listener = webCallback;
                responseEntity = new ResponseEntity();
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "参数不能为空";
                if (listener != null)
                {
                    listener?.Invoke(responseEntity);
                }
            }
        }
        private bool setBluetooth(DeviceInstance deviceInstance, bool isedit = true)
        {
            foreach (InTheHand.Net.Sockets.BluetoothDeviceInfo item in PrinterManager.Instance.BluetoothDeviceArrayList)
            {
                // The device name must match devicename exactly. Neither this method nor its two
                // callers catch exceptions, so a failing test print or a null DeviceName
                // propagates to whoever called the entry method.
                if (item.DeviceName.Equals(deviceInstance.devicename))
                {
                    // A fresh printer object is created on every match, so repeated calls for the
                    // same device each add another entry to BQprinterList.
                    BluetoothPrinterBQ bluetoothPrinterBQ = new BluetoothPrinterBQ(item);
                    if (!bluetoothPrinterBQ.isConnected())
                    {
                        bluetoothPrinterBQ.openConnection();
                    }
                    if (isedit)
                    {
                        bluetoothPrinterBQ.printTest(deviceInstance);
                    }
                    
                    bluetoothPrinterBQ.deviceInstance = deviceInstance;
                    PrinterManager.Instance.BQprinterList.Add(bluetoothPrinterBQ);
                    responseEntity.code = ResponseCode.SUCCESS;
                    responseEntity.msg = "蓝牙打印机设置成功";
                    if (listener != null)
                    {
                        listener?.Invoke(responseEntity);
                    }
                    return true;
                }
            }
            return false;
        }

        private void getBluetoothDevice()
        {
            try
            {
                InTheHand.Net.Bluetooth.BluetoothRadio bluetoothRadio = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio;
                bluetoothRadio.Mode = InTheHand.Net.Bluetooth.RadioMode.Connectable;
                InTheHand.Net.Sockets.BluetoothClient localBluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();
                Dictionary<string, InTheHand.Net.BluetoothAddress> btlist = new Dictionary<string, InTheHand.Net.BluetoothAddress>();

                InTheHand.Net.Sockets.BluetoothDeviceInfo[] peerDevices = localBluetoothClient.DiscoverDevices();
                List<InTheHand.Net.Sockets.BluetoothDeviceInfo> bluetoothDeviceInfos = new List<InTheHand.Net.Sockets.BluetoothDeviceInfo>(peerDevices);
                PrinterManager.Instance.BluetoothDeviceArrayList = bluetoothDeviceInfos;
            }
            catch (Exception e)
            {
                responseEntity.code = ResponseCode.Failed;
                responseEntity.msg = "该设备不可用";
                if (listener != null)
                {
                    // Unlike getBluetoothDevices, this failure callback passes an array holding a
                    // callback name and the response, rather than the response alone.
                    listener?.Invoke(new object[] { "addPrinterCallBack", responseEntity });
                }
            }
        }

    }
}
