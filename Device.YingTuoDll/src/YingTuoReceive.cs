using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace Device.YingTuoDll
{
    /// <summary>
    /// 英拓电子秤设备通讯类，其他设备请复制代码自行转换
    /// </summary>
    /// <remarks>RS232/422/485</remarks>
    public class YingTuoReceive
    {
        /// <summary>
        /// 净重
        /// </summary>
        private int _NetWeight;

        /// <summary>
        /// 皮重
        /// </summary>
        private int _TareWeight;

        /// <summary>
        /// 去皮状态
        /// </summary>
        private int _TareStatus;

        /// <summary>
        /// 稳定状态
        /// </summary>
        private int _Stable;

        /// <summary>
        /// Gets the read time out.
        /// </summary>
        /// <returns></returns>
        public int GetReadTimeOut()
        {
            return this.readTimeOut;
        }

        /// <summary>
        /// Sets the read time out.
        /// </summary>
        /// <value>The read time out.</value>
        internal void SetReadTimeOut(int value)
        {
            this.readTimeOut = value;
        }

        /// <summary>
        /// Gets the write time out.
        /// </summary>
        /// <returns></returns>
        public int GetWriteTimeOut()
        {
            return this.writeTimeOut;
        }

        /// <summary>
        /// Sets the write time out.
        /// </summary>
        /// <value>The write time out.</value>
        internal void SetWriteTimeOut(int value)
        {
            this.writeTimeOut = value;
        }

        /// <summary>
        /// 设备初始化指令
        /// </summary>
        private byte[] initOrder = { 0x1B, 0x01, 0x02, 0x1B, 0x00, 0x03, 0x0A };

        /// <summary>
        /// 获取设备初始化指令
        /// </summary>
        /// <returns></returns>
        public byte[] GetInitOrder()
        {
            return null; 
        }

        /// <summary>
        /// Sets the initialize order.
        /// </summary>
        /// <value>The initialize order.</value>
        internal void SetInitOrder(byte[] value)
        {
            this.initOrder = value;
        }

        private int receiveBufferSize = 64;
        /// <summary>
        /// Gets the size of the receive buffer.
        /// </summary>
        /// <returns></returns>
        public int GetReceiveBufferSize()
        {
            return this.receiveBufferSize;
        }

        /// <summary>
        /// Sets the size of the receive buffer.
        /// </summary>
        /// <value>The size of the receive buffer.</value>
        internal void SetReceiveBufferSize(int value)
        {
            this.receiveBufferSize = value;
        }

        /// <summary>
        /// 皮重指定方法
        /// </summary>
        private byte[] tareOrder = { 0x55, 0xAA, 0x02, 0x03, 0x05 };

        /// <summary>
        /// Gets the tare order.
        /// </summary>
        /// <returns></returns>
        public byte[] GetTareOrder()
        {
            return this.tareOrder;
        }

        /// <summary>
        /// Sets the tare order.
        /// </summary>
        /// <value>The tare order.</value>
        internal void SetTareOrder(byte[] value)
        {
            this.tareOrder = value;
        }

        /// <summary>
        /// 归零方法
        /// </summary>
        private byte[] zeroOrder = { 0x55, 0xAA, 0x02, 0x04, 0x06 };

        /// <summary>
        /// Gets the zero order.
        /// </summary>
        /// <returns></returns>
        public byte[] GetZeroOrder()
        {
            return this.zeroOrder;
        }

        /// <summary>
        /// Sets the zero order.
        /// </summary>
        /// <value>The zero order.</value>
        internal void SetZeroOrder(byte[] value)
        {
            this.zeroOrder = value;
        }

        /// <summary>
        /// 读取最大超时时间
        /// </summary>
        private int readTimeOut = 5000;

        /// <summary>
        /// 写入最大超时时间
        /// </summary>
        private int writeTimeOut = 5000;

        /// <summary>
        /// 解析方法
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="es">The <see cref="System.IO.Ports.SerialDataReceivedEventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            if (es.EventType == SerialData.Eof)
            {
                return null;
            }
            SerialPort comm = (SerialPort)sender;//得到发送数据的串口实例
            // The port is read directly here, so this handler runs on the port's event thread; the
            // 64-byte read returns whatever has arrived, which may be a partial frame or several
            // frames.
            try
            {
                //声明一个二进制数据缓冲区
                byte[] buffer = new byte[64];
                int count = comm.Read(buffer, 0, 64);//最多读取64个字节
                var lastbyte = buffer.Take(count).ToList();
                // The frame start is the first 0x55 byte in the chunk; anything before it is
                // discarded. If a chunk holds no 0x55, the whole chunk is dropped and null is
                // returned.
                var AAIndex = lastbyte.FindIndex(i => i == 0x55);
                if (AAIndex == -1)
                {
                    return null;
                }
                lastbyte.RemoveRange(0, AAIndex);
                // Ten bytes from the start marker is the minimum for the tare-free layout, which
                // reads up to index 8.
                if (lastbyte.Count < 10)
                {
                    return null;
                }
                //无皮重模式
                if (lastbyte[2] == 0x07)
                {
                    return ResolveWithoutTare(lastbyte);
                }
                //有皮重模式
                else if (lastbyte[2] == 0x0F)
                {
                    // The tare layout reads up to index 12, so frames shorter than 18 bytes are
                    // rejected rather than risking an index error.
                    if (lastbyte.Count < 18)
                    {
                        return null;
                    }
                    else
                    {
                        return ResolveWithTare(lastbyte);
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;

        } 

        /// <summary>
        /// Resolves the without tare.
        /// </summary>
        /// <param name="lastbyte">The lastbyte.</param>
        /// <returns></returns>
        private Object ResolveWithoutTare(List<byte> lastbyte)
        {
            // Bit 0 of byte 4 set means not stable ("0"); clear means stable ("1").
            var stable = (lastbyte[4] & 0x01) != 0 ? "0" : "1";
            // Bytes 6..8 form a 24-bit big-endian magnitude. For example, 00 12 34 becomes the hex
            // string "001234", which is 4660.
            var weight = int.Parse(ByteArrayToHexString(new Byte[] { lastbyte[6], lastbyte[7], lastbyte[8] }), System.Globalization.NumberStyles.HexNumber).ToString();
            // Sign is carried separately. Only an exact 0x80 in byte 5 makes the value negative;
            // any other value leaves it positive.
            if (lastbyte[5] == 0x80)
            {
                weight = "-" + weight;
            }
            // All fields are strings in an anonymous type, so callers must read them by reflection
            // or dynamic. TareWeight and TareStatus are fixed at "0" in this layout.
            return new
            {
                NetWeight = weight,
                TareWeight = "0",
                TareStatus = "0",
                Stable = stable,
                From = "YingTuo"
            };
        }

        /// <summary>
        /// Resolves the with tare.
        /// </summary>
        /// <param name="lastbyte">The lastbyte.</param>
        /// <returns></returns>
        private Object ResolveWithTare(List<byte> lastbyte)
        {
            var stable = (lastbyte[4] & 0x01) != 0 ? "0" : "1";
            var weight = int.Parse(ByteArrayToHexString(new Byte[] { lastbyte[6], lastbyte[7], lastbyte[8] }), System.Globalization.NumberStyles.HexNumber).ToString();
            if (lastbyte[5] == 0x80)
            {
                weight = "-" + weight;
            }
            // Tare uses the same encoding as net weight, shifted by four bytes: sign in byte 9 and
            // magnitude in bytes 10..12.
            var taretWeight = int.Parse(ByteArrayToHexString(new Byte[] { lastbyte[10], lastbyte[11], lastbyte[12] }), System.Globalization.NumberStyles.HexNumber).ToString();
            if (lastbyte[9] == 0x80)
            {
                taretWeight = "-" + taretWeight;
            }
            return new
            {
                NetWeight = weight,
                TareWeight = taretWeight,
                TareStatus = "1",
                Stable = stable,
                From = "YingTuo"
            };
        }

        /// <summary>
        /// Byte数组转换成字符串(16进制)
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private string ByteArrayToHexString(Byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                // Each byte is padded to two hex digits so that multi-byte values keep their place
                // value; 0x05 must become "05", not "5".
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
            }
            return sb.ToString().ToUpper();
        }
    }
}
