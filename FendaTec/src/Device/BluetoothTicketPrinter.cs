/*
 * Sends raw byte commands to a ticket printer over a Bluetooth client kept by the base class. The
 * cash-drawer command and the test message both end in Print(byte[]). That method closes any
 * current connection, reopens it and writes the whole buffer only when reopening succeeds. The
 * object overload accepts a byte array or a List<byte> and ignores any other type without output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Device
{
    /// <summary>
    /// 蓝牙小票打印机
    /// </summary>
    public class BluetoothTicketPrinter : BlueToothPrinterDevice,ITicketPrinterDevice
    {
        public void Opencash()
        {
            //获得打开钱箱指令
            string data = string.Empty;
            //设置指令
            byte[] bytes;
            // An empty or null order falls back to a fixed hex command. Otherwise ordertype "1"
            // sends the order as text in the system default code page, and any other ordertype
            // parses the order as a hex string.
            if (string.IsNullOrEmpty(this.cashbox.order))
            {
                bytes = HexUtils.HexStringToByte("1B70008888");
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

        public void PrintTest()
        {
            Print(Encoding.Default.GetBytes("蓝牙打印机连接成功\n\n\n"));
        }

        /// <summary>
        /// The connection is closed before each job and reopened, so every print starts from a
        /// fresh connection.
        /// </summary>
        public void Print(byte[] contexts)
        {
            CloseConnect();
            if (OpenConnect())
            {
                Blueclient.Client.Send(contexts, contexts.Length, System.Net.Sockets.SocketFlags.None);
            }
        }
    }
}
