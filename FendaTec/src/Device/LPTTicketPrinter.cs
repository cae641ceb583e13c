/*
 * Drives a parallel-port ticket printer through a handle managed by the base class. Every print
 * path ends in Print(byte[]), which opens the connection and writes through LPTPrinterHelper only
 * if opening succeeded. It then closes the connection whether or not the write ran. Cash-drawer
 * and test output are plain byte buffers routed through that method.
 */
using System;
using System.Windows.Forms;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Device
{
    /// <summary>
    /// 并口小票打印机
    /// </summary>
    public class LPTTicketPrinter : LPTPrinterDevice, ITicketPrinterDevice
    {
        public void Opencash()
        {
            //获得打开钱箱指令
            string data = string.Empty;
            //设置指令
            byte[] bytes;
            // With no configured order a fixed hex command is used. When ordertype is "1" the
            // order is sent as default-code-page text; otherwise it is parsed as hex.
            if (string.IsNullOrEmpty(this.cashbox.order))
            {
                bytes = HexUtils.HexStringToByte("1B70001090");
            }
            else
            {
                if ("1".Equals(this.cashbox.ordertype))
                {
                    bytes = System.Text.Encoding.Default.GetBytes(this.cashbox.order);
                }
                else
                {
                    bytes = HexUtils.HexStringToByte(this.cashbox.order);
                }
            }
            Print(bytes);
        }

        /// <summary>
        /// Byte arrays go straight through and a List&lt;byte&gt; is copied to an array first; any
        /// other type prints nothing.
        /// </summary>
        public void Print(Object contexts)
        {
            if (contexts is byte[])
            {
                this.Print(contexts as byte[]);
            }
            else if (contexts is System.Collections.Generic.List<byte>)
            {
                System.Collections.Generic.List<byte> bytelist = contexts as System.Collections.Generic.List<byte>;
                this.Print(bytelist.ToArray());
            }
        }

        public void Print(byte[] contexts)
        {
            if (OpenConnect())
            {
                LPTPrinterHelper.WriteToPrinter(Ihandle,contexts);
            }
            CloseConnect();
        }

        public void PrintTest()
        {
            Print(System.Text.Encoding.Default.GetBytes("并口打印机连接成功\n\n\n"));
        }
    }
}
