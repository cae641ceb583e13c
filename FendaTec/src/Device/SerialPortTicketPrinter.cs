/*
 * Writes ticket-printer output to a serial port owned by the base class. Every path reaches
 * Print(List<byte>), which returns without output when no port exists and otherwise splits the
 * buffer into 4096-byte chunks. It opens the port if needed, writes the chunks in order and then
 * closes the port. Unlike the other ticket printers, Opencash picks a hex command by device brand
 * when no ordertype is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using FendaTec.Dao.ConfigDbManagers;
using FendaTec.Utils;

namespace FendaTec.Device
{
    /// <summary>
    /// 串口小票打印机
    /// </summary>
    public class SerialPortTicketPrinter : SerialPortPrinterDevice, ITicketPrinterDevice
    {
        public void Opencash()
        {
            byte[] bytes;
            string data = string.Empty;
            // The branch depends on ordertype, not order. A brand other than PD, DEFAULT, YK or FX
            // leaves data as the empty string passed to the hex conversion.
            if (string.IsNullOrEmpty(this.cashbox.ordertype))
            {
                switch (this.deviceInstance.brand)
                {
                    case "PD":
                        data = "1B70008888";
                        break;
                    case "DEFAULT":
                        data = "1B70008888";
                        break;
                    case "YK":
                        data = "1B70001090";
                        break;
                    case "FX":
                        data = "1014010005";
                        break;
                }
                bytes = HexUtils.HexStringToByte(data);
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
            this.Print(bytes);
        }

        /// <summary>
        /// The new modifier hides any inherited Print(List&lt;byte&gt;) with the same signature.
        /// </summary>
        public new void Print(List<byte> contexts)
        {
            if (this.m_SerialPort == null) { return; }
            List<byte[]> bytelist = new List<byte[]>();
            int size = 4096;
            int total = contexts.Count();
            // For 10000 bytes, 10000 / 4096 gives 2 full chunks (bytes 0 to 8191) and a remainder
            // of 1808, taken from offset 10000 - 1808 = 8192.
            int fullChunkCount = total / size;
            int remainder = total % size;
            for (int i = 0; i < fullChunkCount; i++)
            {
                byte[] newbytes = new byte[size];
                newbytes = contexts.Skip(i * size).Take(size).ToArray();
                bytelist.Add(newbytes);
            }
            if (remainder != 0)
            {
                byte[] newbytes = new byte[remainder];
                newbytes = contexts.Skip(total - remainder).Take(remainder).ToArray();
                bytelist.Add(newbytes);
            }
            // The port is closed after every job, so the next print reopens it here.
            if (!this.m_SerialPort.IsOpen)
            {
                this.m_SerialPort.Open();
            }
            bytelist.ForEach(p =>
            {
                this.m_SerialPort.Write(p, 0, p.Length);
            });
            this.m_SerialPort.Close();
        }

        public void PrintTest()
        {
            this.Print(Encoding.Default.GetBytes("串口打印机连接成功\n\n\n"));
        }

        /// <summary>
        /// A List&lt;byte&gt; goes straight through and a byte array is converted to a list first;
        /// any other type prints nothing.
        /// </summary>
        public void Print(object contexts)
        {
            if (contexts is List<byte>)
            {
                this.Print(contexts as List<byte>);
            }
            else if (contexts is byte[])
            {
                byte[] bytearr = contexts as byte[];
                this.Print(bytearr.ToList());
            }
        }
    }
}
