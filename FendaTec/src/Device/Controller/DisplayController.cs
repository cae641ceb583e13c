/*
 * Drives a serial-port price display. SetDevice loads a brand-specific component by naming
 * convention, checks that the requested port exists and can be opened, and keeps both for later
 * calls. SendOrder asks that component to turn a command type and amount into bytes, and Write
 * sends them by opening the port, writing and closing it again. SetDevice must succeed before
 * SendOrder, because _Device is assigned only there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Web;
using System.IO.Ports;
using FendaTec.Models;
using FendaTec.Core.InterFaces;
using FendaTec.ElectronicBalances;
using FendaTec.Utils;
using System.ComponentModel.Design;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 电子价签
    /// </summary>
    public class DisplayController : IDeviceProperty
    {
        DeviceInstance _DeviceInfo;

        /// <summary>
        /// 电子价签
        /// </summary>
        public DeviceInstance DeviceInfo
        {
            get { return _DeviceInfo; }
            set { _DeviceInfo = value; }
        }

        /// <summary>
        /// Wraps the brand component loaded in SetDevice; SendOrder reaches it only through
        /// Operation calls by name.
        /// </summary>
        DeviceDllServices _Device;
        SerialPortProvider _SerialPort;

        /// <summary>
        /// 电子价签
        /// </summary>
        public DisplayController()
        {
        }
        /// <summary>
        /// 设置设备信息
        /// </summary>
        /// <param name="device">设备信息</param>
        /// <returns></returns>
        public virtual bool SetDevice(DeviceInstance device)
        {
            LogHelper.Info("SetDevice 请求参数"+ Newtonsoft.Json.JsonConvert.SerializeObject(device));

            // Assembly and type names are built from brand: brand X loads type Device.XDll.X from
            // Device.XDll.dll. A null result leads to the false return below.
            object obj = DeviceLoadUtils.CreateInstance("Device." + device.brand + "Dll.dll", "Device." + device.brand + "Dll." + device.brand);
            List<string> Ports = SerialPort.GetPortNames().ToList();
            // The port check runs before the component check, so an unknown port throws even when
            // the component is missing.
            if (!Ports.Contains(device.port)) { throw new Exception("找不到串口"); }
            if (obj != null)
            {
                _Device = new DeviceDllServices(obj);
                // baudrate is a string, and int.Parse throws if it is not numeric.
                _SerialPort = new SerialPortProvider(device.port, int.Parse(device.baudrate));
                // Only the LED8N brand uses Space parity; every other brand uses None.
                if (device.brand == "LED8N")
                {
                    LogHelper.Info(string.Format("Parity :{0}", _SerialPort.Parity));
                    _SerialPort.Parity = Parity.Space;
                    LogHelper.Info(string.Format("Parity :{0}", _SerialPort.Parity));
                }
                else
                {
                    _SerialPort.Parity = Parity.None;
                }
                // Opening and closing once proves the port is usable; DeviceInfo is replaced only
                // after that succeeds.
                _SerialPort.Open();
                if (!_SerialPort.IsOpen) { _SerialPort.Close(); return false; }
                _SerialPort.Close();
                DeviceInfo = device;
                return true;
            }
            LogHelper.Info("SetDevice 组件不存在");
            return false;
        }
        /// <summary>
        /// 设置价格
        /// </summary>
        /// <param name="type">指令</param>
        /// <param name="amount">价格</param>
        /// <returns></returns>
        public bool SendOrder(string type, string amount)
        {
            // Needs SetDevice to have succeeded first. A null order sends nothing, yet the method
            // still returns true.
            object order = _Device.Operation("ConvertOrder", type, amount);
            if (order != null)
            {
                Write(order as byte[]);
            }
            return true;
        }
        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <returns></returns>
        public bool CloseDevice()
        {
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
            return true;
        }
        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="order">指令</param>
        /// <returns></returns>
        private bool Write(byte[] order)
        {
            if (_SerialPort != null)
            {
                // Each write opens the port and closes it afterwards, matching the closed state
                // SetDevice leaves it in.
                _SerialPort.Open();
                if (_SerialPort.IsOpen)
                {
                    LogHelper.Info(StringConvert.ByteArrayToHexString(order));
                    _SerialPort.Write(order, 0, order.Length);
                }
                _SerialPort.Close();
            }
            return true;
        }

        /// <summary>
        /// 测试设备
        /// </summary>
        public void TestDevice()
        {
            this.Write(new byte[] { 0x1B, 0x40 });
        }
    }
}
