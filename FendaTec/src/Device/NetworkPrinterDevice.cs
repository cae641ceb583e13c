/*
 * Checks that a network printer accepts TCP connections at its IPv4 address and port. OpenConnect
 * connects a fresh socket and disposes it at once, so SetDevice reports reachability without
 * keeping a connection, and CloseConnect has nothing to release.
 */
using System;
using System.Net;
using System.Net.Sockets;
using log4net;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class NetworkPrinterDevice : PrinterDevice
    {
        public override void SetDevice(DeviceInstance deviceInstance, Action<Object> listener)
        {
            bool istate = false;
            try
            {
                this.deviceInstance = deviceInstance;
                istate = OpenConnect();

            }
            catch (Exception ex)
            {
                istate = false;
                logger.Error("NetworkPrinterDevice SetDevice err", ex);
            }
            finally
            {
                if (listener != null)
                    listener(istate);
            }
        }

        /// <summary>
        /// 带超时时间的socket
        /// </summary>
        /// <returns></returns>
        public override bool OpenConnect()
        {
            bool istate = false;
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    //set the sending and receiving message timeout to 5s
                    socket.SendTimeout = 5 * 1000;
                    // These limits apply to send and receive calls; the Connect below is not
                    // governed by them.
                    socket.ReceiveTimeout = 5 * 1000;

                    // Parse and conversion errors are not SocketException, so they leave
                    // OpenConnect and reach SetDevice's catch, which logs them and reports false.
                    IPAddress ip = IPAddress.Parse(deviceInstance.ipaddress);
                    socket.Connect(new IPEndPoint(ip, Convert.ToInt32(deviceInstance.portnum))); //连接远程机器

                    istate = socket.Connected;
                }
 
                return istate;  
            }
            catch (SocketException)
            {
                // A refused or unreachable host gives false without logging.
                return false;
            }
         
        }

        public override void CloseConnect()
        {
        }
    }
}
