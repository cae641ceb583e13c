using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace Device.BARSITDll
{
    public class BARSITReceive
    {
        #region 实例变量
        /// <summary>
        /// Holds the same byte value that BARSIT writes after opening the port.
        /// </summary>
        private byte[] initOrder = new byte[] { 0X16 };

        /// <summary>
        /// Bytes received so far that do not yet form a whole frame.
        /// </summary>
        private readonly List<byte> pending = new List<byte>();

        public int GetReadTimeOut()
        {
            return readTimeOut;
        }

        internal void SetReadTimeOut(int value)
        {
            readTimeOut = value;
        }

        public int GetWriteTimeOut()
        {
            return writeTimeOut;
        }

        internal void SetWriteTimeOut(int value)
        {
            writeTimeOut = value;
        }

        public byte[] GetInitOrder()
        {
            return initOrder;
        }

        internal void SetInitOrder(byte[] value)
        {
            initOrder = value;
        }

        public int GetReceiveBufferSize()
        {
            return receiveBufferSize;
        }
        int receiveBufferSize = 64;
        internal void SetReceiveBufferSize(int value)
        {
            receiveBufferSize = value;
        }

        public byte[] GetTareOrder()
        {
            return tareOrder;
        }

        internal void SetTareOrder(byte[] value)
        {
            tareOrder = value;
        }

        public byte[] GetZeroOrder()
        {
            return zeroOrder;
        }

        internal void SetZeroOrder(byte[] value)
        {
            zeroOrder = value;
        }
        #endregion

        #region 静态变量
        private byte[] tareOrder = new byte[] { 0X7E, 0X00, 0XE5, 0X9B, 0X7F };
        private byte[] zeroOrder = new byte[] { 0X7E, 0X00, 0XE4, 0X9A, 0X7F };

        /// <summary>
        /// 超时时间
        /// </summary>
        private int readTimeOut = 5000;
        /// <summary>
        /// 超时时间
        /// </summary>
        private int writeTimeOut = 5000;
        #endregion


        /// <summary>
        /// 接收读取
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="es"></param>
        /// <returns></returns>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            // The event sender must be the SerialPort that raised DataReceived.
            SerialPort sp = (SerialPort)sender;
            byte[] buffer = new byte[receiveBufferSize];
            // Only the bytes actually read are kept; a frame that is not complete yet waits for
            // the rest.
            int count = sp.Read(buffer, 0, receiveBufferSize);
            for (int i = 0; i < count; i++) pending.Add(buffer[i]);
            // Every whole 26-byte frame (0x01 0x02 ... 0x04) is decoded and dropped, and the last
            // reading is returned. A 0x01 that does not start such a frame (a stable reading's
            // status byte is 0x01 too) is skipped by itself, so the next real header is found.
            object last = null;
            while (true)
            {
                int start = pending.IndexOf(0x01);
                if (start < 0) { pending.Clear(); break; }
                pending.RemoveRange(0, start);
                if (pending.Count < 26) break;
                if (pending[1] != 0x02 || pending[25] != 0x04) { pending.RemoveAt(0); continue; }
                byte[] frame = pending.GetRange(0, 26).ToArray();
                pending.RemoveRange(0, 26);
                last = ResolveFrame(frame) ?? last;
            }
            return last;
        }

        private object ResolveFrame(byte[] buffer)
        {
            string revMsg = Encoding.ASCII.GetString(buffer);
            int header = 0;
            if (revMsg[header + 1] == Convert.ToChar(0x02) && revMsg[header + 25] == Convert.ToChar(0x04))
            {
                //10  00 00 80 CE 39  -S    0.00 kg 
                //10 问  00 00 80 CE 39 问 -S 问  0.00 问 kg        /正负号有问题，(定义好像有的)
                //10 00 00 80 CE 39 20 20 20 2D 53 20 20 20 0A 30 2E 30 30 20 6B 67 20
                //START OF HEADER 1字节  双方约定
                //START OF TEXT 1字节
                //单方 3字节
                //CAN bus 确认位  1 受理  0 驳回
                //待输出相同 6字节
                //待输出不相同 6字节
                //STRING 1 8字节
                //重量值开头 1字节 kg lb
                //可能为负数 7字节
                //空格 1字节
                //kg 2字节
                //发送字符 往秤台写数据
                //设置毛重，0秤台清零， 去皮
                //xxx 00 00 80 CE 39 1F 0D 0A 52 3E 3E 57 41 49 54 3C 3C FB 0D 0A
                string weight = revMsg.Substring(header + 2, 8);//缓冲区有981.2673412
                // Converts kg to whole grams, for example "0.015" becomes "15".
                weight = Convert.ToInt32(Convert.ToDouble(weight) * 1000).ToString();
                // The status byte is taken from the raw buffer, 13 bytes after the header. Bit 0
                // means stable, bit 1 overload, bit 3 zero.
                int status = Convert.ToInt32(buffer[13 + header]);
                string isstable = ((status & 0x01) == 0x01) ? "1" : "0";
                string zero_point = ((status & 0x08) >> 3) == 1 ? "1" : "0"; //归0状态 0和1所以状态只有两个

                // On overload, weight and total are reported as "0", isstable is "2", and the
                // converted reading goes in symbol.
                if (((status & 0x02) >> 1) == 1)
                { // 称台超载
                    string tar = "0";
                    string res = "0";
                    isstable = "2";
                    string no = weight.ToString();
                    return new {
                        weight = tar,
                        total = res,
                        symbol = no,
                        isstable = isstable,
                        type = "BARSIT"
                    };
                }

                // Uses the same header offset: the 7-character signed field starts 14 past 0x01.
                string wtinfo = revMsg.Substring(revMsg.IndexOf(Convert.ToChar(0x01)) + 14, 7);
                if (wtinfo.StartsWith(" ") || wtinfo.StartsWith("-"))
                {
                    if (wtinfo.StartsWith("-"))
                    {
                        // The sign is removed before parsing and added back to the integer text.
                        // In this case symbol holds the total, not the zero flag.
                        wtinfo = wtinfo.Replace("-", "").ToString();
                        return new {
                            weight = "-" + Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString(),
                            total = weight,
                            isstable = isstable,
                            symbol = weight,
                            type = "BARSIT"
                        };
                    }
                    else
                    {
                        return new {
                            weight = Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString(),
                            total = weight,
                            isstable = isstable,
                            symbol = zero_point,
                            type = "BARSIT"
                        };
                    }
                }
            }
            // Also returned when the weight field starts with neither a space nor a minus sign.
            return null;
        }

    }
}
