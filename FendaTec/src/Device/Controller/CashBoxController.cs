/*
 * Opens a cash drawer by sending a stored command through another registered device, either a
 * printer or an electronic scale, found by GUID in the link maps. SetDevice picks the route from
 * cashboxtype ("0" printer, "1" scale, anything else throws) and wires the matching handler onto
 * the private event. On success it turns the order text into bytes. OpenBox and TestDevice raise
 * the event with those bytes. CloseDevice detaches the handler chosen by the stored cashboxtype.
 */
using System;
using System.Text;

using FendaTec.Core;
using FendaTec.Core.InterFaces;
using FendaTec.Core.Container;
using FendaTec.Models;
using FendaTec.Actions;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 钱箱
    /// </summary>
    internal class CashBoxController : ServiceSupplyLogic, IDeviceProperty
    {
        public delegate void OpenCashboxDelegate(byte[] order);
        OpenCashboxDelegate _Event;
        public event OpenCashboxDelegate OpenBoxEvent
        {
            // A subscriber is added only while none is attached, so a second external subscriber
            // is ignored; SetDevice adds to _Event directly and is not limited this way.
            add { if (_Event == null) { _Event += value; } }
            remove { _Event -= value; }
        }

        ElectronicScaleController _ElectronicScale;
        PrinterController _Printer;
        /// <summary>
        /// Command bytes built by SetDevice and passed unchanged to the linked device's OpenBox.
        /// </summary>
        byte[] _Order;

        public ElectronicScaleController ElectronicScale
        {
            get { return _ElectronicScale; }
            set { _ElectronicScale = value; }
        }
        public PrinterController Printer
        {
            get { return _Printer; }
            set { _Printer = value; }
        }
        public byte[] Order
        {
            get { return _Order; }
            set { _Order = value; }
        }

        /// <summary>
        /// 本设备不能改变
        /// </summary>
        DeviceInstance _DeviceInfo;
        public DeviceInstance DeviceInfo
        {
            get { return _DeviceInfo; }
            set { _DeviceInfo = value; }
        }
        public void OpenBox()
        {
            // With no handler wired, opening does nothing and raises no error.
            if (_Event != null) { _Event(Order); }
        }
        public bool SetDevice(DeviceInstance deviceInstance)
        {
            bool ret = false;
            if ("0".Equals(deviceInstance.cashboxtype))
            {
                //查看是打印机类型钱箱
                IDeviceProperty prop = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(deviceInstance.cashboxlinkguid);
                if (prop != null)
                {
                    Printer = prop as PrinterController;
                    // Removing before adding keeps exactly one PrinterOpenBox handler when
                    // SetDevice runs again.
                    _Event -= PrinterOpenBox;
                    _Event += PrinterOpenBox;
                    // If no device is found for the GUID, ret stays false and nothing is recorded.
                    ret =  true;
                }
            }
            else if ("1".Equals(deviceInstance.cashboxtype))
            {
                //查看是电子秤类型钱箱
                IDeviceProperty prop = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(deviceInstance.cashboxlinkguid);
                if (prop != null)
                {
                    ElectronicScale = prop as ElectronicScaleController;
                    _Event -= ElectronicScaleOpenBox;
                    _Event += ElectronicScaleOpenBox;
                    ret = true;
                }
            }
            else
            {
                // Any cashboxtype other than "0" or "1" throws rather than returning false.
                throw new Exception("钱箱连接方式不匹配");
            }
            if (ret)
            {
                _DeviceInfo = deviceInstance;
                //转成Byte
                if ("0".Equals(deviceInstance.ordertype))
                {
                    // ordertype "0" means order is hex text decoded by HexUtils; any other value
                    // takes the string's bytes in Encoding.Default.
                    Order = HexUtils.HexStringToByte(deviceInstance.order);
                }
                else
                {
                    Order = System.Text.Encoding.Default.GetBytes(deviceInstance.order);
                }
            }

            return ret;
        }
        public bool CloseDevice()
        {
            // Reads _DeviceInfo, so a successful SetDevice must come first; any type other than
            // "0" removes the scale handler.
            if ("0".Equals(_DeviceInfo.cashboxtype))
            {
                _Event -= PrinterOpenBox;
            }
            else
            {
                _Event -= ElectronicScaleOpenBox;
            }
            return true;
        }
        public void ElectronicScaleOpenBox(byte[] order)
        {
            ElectronicScale.OpenBox(order);
        }
        public void PrinterOpenBox(byte[] order)
        {
            Printer.OpenBox(order);
        }

        public void TestDevice()
        {
            // The self-test opens the drawer for real.
            OpenBox();
        }
    }
}
