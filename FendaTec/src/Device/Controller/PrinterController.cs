/*
 * Chooses a printer provider from a device's linktype code, then forwards printing, closing, test
 * and raw byte commands to that provider. SetDevice must succeed before the other calls.
 * PrintContent and CloseDevice throw when no provider has been set.
 */
using System;
using FendaTec.Core.InterFaces;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public class PrinterController : IDeviceProperty
    {
        private DeviceInstance _DeviceInfo;
        private IPrinterProvider _Printer;

        public DeviceInstance DeviceInfo
        {
            get
            {
                return _DeviceInfo;
            }
            set
            {
                _DeviceInfo = value;
            }
        }

        public PrinterController()
        {

        }




        public virtual bool SetDevice(DeviceInstance device)
        {
            // Codes "0" to "7" and "99" map to providers. Any other code logs and returns false,
            // leaving the earlier provider and DeviceInfo unchanged.
            switch (device.linktype)
            {
                case "0": _Printer = new USBPrinterProvider(); break;
                case "1": _Printer = new BluetoothPrinterProvider(); break;
                case "2": _Printer = new SerialPortPrinterProvider(); break;
                case "3": _Printer = new LPTPrinterProvider(); break;
                case "4": _Printer = new DriveProvider(); break;
                case "5": _Printer = new NetworkPrinterProvider(); break;
                case "6": _Printer = new SDKPrinterProvider(); break;
                case "7": _Printer = new MainPosPrinterProvider(); break;
                case "99":
                    _Printer = new DrivePrinterProvider();break;
                default: LogHelper.Info("打印机类型不匹配", ""); return false;
            }
            // Checked after the switch, so it replaces whichever provider was chosen, but only for
            // linktypes the switch accepted.
            if (device.pagewidth != null && device.pagewidth.Equals("large"))
            {
                _Printer = new DrivePrinterProvider();//宽打印机固定打印驱动
            }
            // DeviceInfo is recorded only when the provider accepts the device. On failure the new
            // provider still stays in _Printer.
            if (_Printer.SetDevice(device))
            {
                this.DeviceInfo = device;
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool PrintContent(dynamic content)
        {
            if (_Printer == null)
            {
                throw new Exception("未找到设备");
            }
            return _Printer.PrintContent(content);
        }

        public virtual bool CloseDevice()
        {
            if (_Printer == null)
            {
                throw new Exception("未找到设备");
            }
            _Printer.CloseDevice();
            return true;
        }

        public virtual bool OpenBox(byte[] order)
        {
            // Passes the order bytes unchanged to the provider's Print and returns its result.
            return _Printer.Print(order);
        }

        public void TestDevice()
        {
            _Printer.PrintTest();
        }
    }
}
