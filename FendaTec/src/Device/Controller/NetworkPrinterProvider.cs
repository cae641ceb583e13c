/*
 * Sends raw print bytes to a printer over TCP, using the IP address and port held in DeviceInfo.
 * OpenDevice only checks that the printer is reachable: it connects and then closes again. Print
 * opens a fresh connection for each job, sends the bytes and closes, so no connection is kept
 * between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    /// <summary>
    /// 网络打印设备提供者
    /// </summary>
    public class NetworkPrinterProvider : PrinterProvider
    {
        /// <summary>
        /// 关闭设备
        /// </summary>
        public override void CloseDevice()
        {

        }

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns></returns>
        public override bool OpenDevice()
        {
            // Stays false only when an exception occurs, and that exception is rethrown, so a
            // completed call returns true.
            var isSuccess = false;
            try
            {
                using (Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    //连接服务器，这个IP和端口号可以修改，根据硬件的设备来设置
                    clientSocket.SendTimeout = 5 * 1000;
                    // These timeouts apply to send and receive, not to Connect.
                    clientSocket.ReceiveTimeout = 5 * 1000;
                    // IPAddress.Parse throws FormatException on a malformed address.
                    IPAddress ip = IPAddress.Parse(this.DeviceInfo.ipaddress);
                    clientSocket.Connect(new IPEndPoint(ip, Convert.ToInt32(this.DeviceInfo.portnum)));
                    // The connection closes when the using block ends; it only proved the printer
                    // is reachable.
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                // The address is logged before the failure is passed to the caller.
                LogHelper.Info("OpenDevice.ip:" + this.DeviceInfo.ipaddress);
                throw ex;
            }
            return isSuccess;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public override bool Print(byte[] content)
        {
            // Each job uses its own connection, so jobs do not depend on OpenDevice having run.
            using (Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                //连接服务器，这个IP和端口号可以修改，根据硬件的设备来设置
                clientSocket.SendTimeout = 5 * 1000;
                clientSocket.ReceiveTimeout = 5 * 1000;
                IPAddress ip = IPAddress.Parse(this.DeviceInfo.ipaddress);
                clientSocket.Connect(new IPEndPoint(ip, Convert.ToInt32(this.DeviceInfo.portnum)));
                // Blocking Send of the whole buffer; disposing the socket afterwards closes the
                // connection.
                clientSocket.Send(content);
            }
            return true;
        }
    }
}
