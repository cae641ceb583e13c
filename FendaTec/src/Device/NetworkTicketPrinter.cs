/*
 * Sends byte buffers to a network ticket printer by opening a new TCP connection for each print
 * job, using the IP address and port stored on deviceInstance. Parsing, connecting and sending all
 * sit in one try block, so a bad address, a refused connection or a timeout is logged instead of
 * being thrown to the caller. Opencash and PrintTest build their bytes and reuse the same path,
 * and the object overload unwraps byte arrays and List<byte>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Device
{
    /// <summary>
    /// 网口小票打印机
    /// </summary>
    public class NetworkTicketPrinter : NetworkPrinterDevice, ITicketPrinterDevice
    {
        public void Print(Object contexts)
        {
            if (contexts is byte[])
            {
                this.Print(contexts as byte[]);
            }
            else if (contexts is List<byte>)
            {
                List<byte> bytelist = contexts as List<byte>;
                this.Print(bytelist.ToArray());
            }
        }

        public void Print(byte[] contexts)
        {
            try
            {
                 using (Socket _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    // Both timeouts are five seconds, so a send that stalls fails with an
                    // exception, and the catch below logs it.
                    _client.SendTimeout = 5000;
                    _client.ReceiveTimeout = 5000;

                    //2.连接打印机
                    IPAddress printIp = IPAddress.Parse(this.deviceInstance.ipaddress);
                    // portnum is stored as text and converted with Convert.ToInt32; a non-numeric
                    // value throws and is logged like any connection failure.
                    _client.Connect(new IPEndPoint(printIp, Convert.ToInt32(this.deviceInstance.portnum)));

                    _client.Send(contexts.ToArray());
                }
            }
             catch (Exception ex)
             {
                 logger.Error("NetworkTicketPrinter Print err", ex);
             }
        }

        public void Opencash()
        {
            //获得打开钱箱指令
            string data = string.Empty;
            //设置指令
            byte[] bytes;
            // Same choice as the other ticket printers: a fixed hex command when no order is set,
            // text bytes when ordertype is "1", otherwise hex parsing of the order.
            if (string.IsNullOrEmpty(this.cashbox.order))
            {
                bytes = HexUtils.HexStringToByte("1B70001090");
            }
            else
            {
                if ("1".Equals(this.cashbox.ordertype))
                {
                    bytes = Encoding.Default.GetBytes(this.cashbox.order);
                }
                else
                {
                    bytes = HexUtils.HexStringToByte(this.cashbox.order);
                }
            }
            Print(bytes);
        }

        public void PrintTest()
        {
            //执行打印
            Print(Encoding.Default.GetBytes("网口打印机连接成功\n\n\n"));
        }
    }
}
