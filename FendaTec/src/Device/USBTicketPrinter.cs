/*
 * Sends raw bytes to a USB ticket printer through the device handle held by the base class.
 * Print(byte[]) opens the connection and writes through UsbPrinterHelper only if opening
 * succeeded. It then always closes the connection. The object overload routes byte arrays and
 * List<byte> there, and cash-drawer and test output use the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Device
{
    /// <summary>
    /// USB小票打印机
    /// </summary>
    public class USBTicketPrinter : USBPrinterDevice, ITicketPrinterDevice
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
            byte[] bs = contexts;
            if (OpenConnect())
            {
                UsbPrinterHelper.Write2USB(HDevice, bs);
            }
            CloseConnect();
        }

        public void Opencash()
        {
            //获得打开钱箱指令
            string data = string.Empty;
            //设置指令
            byte[] bytes;
            // A missing order uses a fixed hex command. Otherwise ordertype "1" sends the order as
            // default-code-page text, and any other ordertype parses it as hex.
            if (string.IsNullOrEmpty(this.cashbox.order))
            {
                bytes = HexUtils.HexStringToByte("1B70008888");
            }
            else
            {
                if("1".Equals(this.cashbox.ordertype))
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
            Print(Encoding.Default.GetBytes("USB打印机连接成功\n\n\n"));
        }
    }
}
