/*
 * Prints raw bytes to a serial-port printer through a SerialPortProvider built from DeviceInfo's
 * port name and baud rate. OpenDevice must succeed once before Print, because the port object is
 * created only there. Print reopens the port, writes the whole buffer and closes it for each job.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using FendaTec.ElectronicBalances;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 串口打印设备提供者
    /// </summary>
    public class SerialPortPrinterProvider : PrinterProvider
    {
        /// <summary>
        /// 串口类
        /// </summary>
        SerialPortProvider _SerialPort;

        /// <summary>
        /// 关闭设备
        /// </summary>
        public override void CloseDevice()
        {
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
        }

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns></returns>
        public override bool OpenDevice()
        {
            // After the first successful setup, the existing port object is reused and simply
            // reopened.
            if (_SerialPort != null)
            {
                _SerialPort.Open();
                return _SerialPort.IsOpen;
            }
            int baudrate;
            // A missing or non-numeric baud rate falls back to 9600.
            if (!int.TryParse(this.DeviceInfo.baudrate, out baudrate))
                baudrate = 9600;
            // The name must exactly match a port the system reports, otherwise setup stops with an
            // exception.
            if (!SerialPort.GetPortNames().ToList().Contains(this.DeviceInfo.port))
                throw new Exception("找不到串口");
            _SerialPort = new SerialPortProvider(this.DeviceInfo.port, baudrate);
            _SerialPort.Open();
            return _SerialPort.IsOpen;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public override bool Print(byte[] content)
        {
            // Without a prior OpenDevice there is no port, and Print returns false.
            if (_SerialPort != null)
            {
                _SerialPort.Open();
                // The whole buffer is written, starting at offset 0.
                _SerialPort.Write(content, 0, content.Length);
                _SerialPort.Close();
                return true;
            }
            return false;
        }
    }
}
