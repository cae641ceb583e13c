/*
 * Connects to a printer over the Bluetooth serial port service and finds it among discovered
 * devices, either by name alone or by a "name{address}" string. SetDevice runs the same converter
 * setup as the base provider, opens a trial connection to prove the printer is reachable, and then
 * closes it in finally. Print later reconnects under a lock for each job and writes the bytes to
 * the client's socket. The address found in SetDevice is the only state OpenDevice relies on.
 */
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FendaTec.Common;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 蓝牙打印机
    /// </summary>
    public class BluetoothPrinterProvider : PrinterProvider
    {
        /// <summary>
        /// Set only when SetDevice finds a matching device. While it is null, OpenDevice returns
        /// false and every Print fails.
        /// </summary>
        private BluetoothAddress _BluetoothAddress = null;
        /// <summary>
        /// OpenDevice replaces this with a new client each time, so CloseDevice closes the most
        /// recent connection.
        /// </summary>
        private BluetoothClient Blueclient = new BluetoothClient();
        /// <summary>
        /// Lock for Print, so concurrent jobs cannot interleave their close, reconnect and send
        /// steps. It is not the same object as the local obj in SetDevice, which holds the
        /// converter instance.
        /// </summary>
        private object obj = new object();

        /// <summary>
        /// 设置设备信息
        /// </summary>
        /// <param name="deviceInstance"></param>
        /// <returns></returns>
        public override bool SetDevice(DeviceInstance deviceInstance)
        {
            bool ret = false;
            try
            {
                this.DeviceInfo = deviceInstance;

                //创建打印机转换类
                string devicetypestr = Enum.ToObject(typeof(DeviceEnums), int.Parse(deviceInstance.devicetype)).ToString();
                // The converter type name is built from the DeviceEnums name of devicetype and the
                // brand. A devicetype that is not an integer throws here, and the catch turns that
                // into a false result.
                object obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, deviceInstance.brand ?? "DEFAULT"));
                // 品牌未匹配时使用默认类型创建转换器
                if (obj == null)
                    obj = DeviceLoadUtils.CreateInstance(DeviceContext.Instance.PrinterDllName, DeviceContext.Instance.GetModelConvertSpaceName(devicetypestr, "DEFAULT"));

                if (obj != null)
                {
                    _Device = new DeviceDllServices(obj);
                    // A converter without the configured conversion method is rejected before any
                    // Bluetooth work starts.
                    if (!_Device.HasMethod(DeviceContext.Instance.ModelConvertMethodName))
                        return false;

                    //获取已经配对的蓝牙设备
                    var Blues=GetBluetoothDevices();
                    if (Blues != null)
                    {
                        // Example: "Printer{001122AABBCC}" gives name "Printer" and address
                        // "001122AABBCC". The braces must hold exactly 12 letters or digits at the
                        // end of the string; otherwise the whole string is treated as a plain
                        // device name.
                        Regex reg = new Regex("^(?<name>[\\s\\S]*?){(?<address>[A-Za-z0-9]{12}?)}$");
                        Match match = reg.Match(DeviceInfo.devicename);
                        if (match.Success)
                        {// 兼容旧模式： 若干蓝牙名称相同 不能区分打印机型号，新模式 蓝牙名称{mac地址}
                            string name = match.Groups["name"].Value;
                            string address = match.Groups["address"].Value;
                            // Both the name and the address's string form must match, so several
                            // printers with the same Bluetooth name can be told apart.
                            BluetoothDeviceInfo device = Blues.FirstOrDefault(i => i.DeviceName == name && i.DeviceAddress.ToString() == address);
                            if (device != null)
                            {
                                _BluetoothAddress = device.DeviceAddress;
                                ret = OpenDevice();
                            }
                        }
                        else 
                        {
                            // In plain-name mode the first discovered device with that name is
                            // used.
                            BluetoothDeviceInfo device = Blues.FirstOrDefault(i => i.DeviceName == DeviceInfo.devicename);
                            if (device != null)
                            {
                                _BluetoothAddress = device.DeviceAddress;
                                ret = OpenDevice();
                            }
                        }
                    }
                    if (!ret)
                        return false;
                    if ("1".Equals(DeviceInfo.iscut))
                    {
                        // When ordertype is "1", the cut command is literal text encoded with the
                        // system default encoding; any other value is parsed as a hex string.
                        byte[] cutOrder = "1".Equals(DeviceInfo.ordertype) ? System.Text.Encoding.Default.GetBytes(DeviceInfo.order) : HexUtils.HexStringToByte(DeviceInfo.order);
                        _Device.SetValue(DeviceContext.Instance.ModelConvertCutOrderName, cutOrder);
                    }
                    if ("1".Equals(DeviceInfo.beep))
                        _Device.SetValue(DeviceContext.Instance.ModelConvertBeepName, 1);
                    int linenum = 1;
                    // A missing or non-numeric line feed count falls back to 1.
                    if (!int.TryParse(DeviceInfo.linefeednumber, out linenum))
                        linenum = 1;
                    _Device.SetValue(DeviceContext.Instance.ModelConvertLineName, linenum);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("SetDevice err", ex);
            }
            finally
            {
                // Runs on every path, including the early returns, so setup leaves no connection
                // open.
                CloseDevice();
            }
            return ret;
        }
        /// <summary>
        /// 关闭打印机
        /// </summary>
        public override void CloseDevice()
        {
            Blueclient.Close();
        }
        /// <summary>
        /// 打开打印机
        /// </summary>
        /// <returns></returns>
        public override bool OpenDevice()
        {
            if (_BluetoothAddress != null)
            {
                Blueclient = new BluetoothClient();
                // A failed Connect throws instead of returning false. SetDevice catches and logs
                // it; in Print the exception leaves the lock and reaches the caller.
                Blueclient.Connect(_BluetoothAddress, BluetoothService.SerialPort);
                return Blueclient.Connected;
            }
            return false;
        }
        /// <summary>
        /// 打印票据
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public override bool Print(byte[] content)
        {
            lock (obj)
            {
                // Each print closes the previous connection and opens a new one before sending.
                CloseDevice();
                if (OpenDevice())
                {
                    // Sends the whole buffer in one call on the connected client's socket.
                    Blueclient.Client.Send(content, content.Length, System.Net.Sockets.SocketFlags.None);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 获取已经配对的蓝牙设备信息
        /// </summary>
        /// <returns></returns>
        private List<BluetoothDeviceInfo> GetBluetoothDevices()
        {
            List<BluetoothDeviceInfo> deviceList = new List<BluetoothDeviceInfo>();
            try
            {
                //RadioMode.Connectable 表示配置蓝牙状态为“连接可用”
                BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
                BluetoothClient bluetoothClient = new BluetoothClient();
                Dictionary<string, BluetoothAddress> deviceNameAddressDic = new Dictionary<string, BluetoothAddress>();
                // The list is whatever DiscoverDevices returns; SetDevice searches it by
                // DeviceName.
                deviceList = new List<BluetoothDeviceInfo>(bluetoothClient.DiscoverDevices());
            }
            catch (Exception e)
            {
                throw e;
            }
            return deviceList;
        }
    }
}
