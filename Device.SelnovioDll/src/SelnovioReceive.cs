/*
 * Decodes weight frames from a serial scale. DataReceived appends the bytes available on the port
 * to a cache that persists between events, resyncs it to an 0xAA 0x55 header, checks a 19-byte
 * frame by its checksum, and returns an anonymous object with the weight and a stable flag. It
 * returns null while the frame is incomplete or was rejected. The getters expose the port settings
 * and command bytes, and the command bytes are null here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace Device.SelnovioDll
{
    public class SelnovioReceive
    {
        private byte[] initOrder = null; //初始化指令，无
        private int receiveBufferSize = 19;//串口缓冲区大小
        private byte[] tareOrder = null; //去皮指令，无
        private byte[] zeroOrder = null; //归零指令，无
        private int readTimeOut = 5000; //读取超时
        private int writeTimeOut = 5000; //写入超时
        /// <summary>
        /// Partial frames wait here between DataReceived calls; the DataCache property and
        /// ClearCache reach the same list.
        /// </summary>
        private List<byte> _DataCache = new List<byte>();


        public List<byte> DataCache
        {
            get
            {
                return _DataCache;
            }
            set
            {
                _DataCache = value;
            }
        }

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

        /// <summary>
        /// 清历史数据
        /// </summary>
        public void ClearCache()
        {
            if (_DataCache != null)
            {
                _DataCache.Clear();
            }
        }
        /// <summary>
        /// 应答帧格式
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="es"></param>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            SerialPort sp = (SerialPort)sender;

            // Sizes the buffer to the bytes waiting now; Take(readCount) keeps only the bytes
            // actually read.
            byte[] byteTemp = new byte[sp.BytesToRead];
            int readCount = sp.Read(byteTemp, 0, byteTemp.Length);
            _DataCache.AddRange(byteTemp.Take(readCount));

            if (_DataCache.Count == 0)
            {
                return null;
            }

            if (_DataCache[0] != 0xAA) //查找指令帧头
            {
                //查询是否有靠近头的数据符合，否--则清空历史命令
                int findHeadIndex = _DataCache.FindIndex((byte i) => { return i == 0xAA; });

                if (findHeadIndex == -1)
                {
                    _DataCache.Clear();
                    return null;
                }
                //删除帧头到查找到的AA之间的数据
                _DataCache.RemoveRange(0, findHeadIndex);
            }

            if (_DataCache.Count >= 2)
            {
                // A header byte without 0x55 after it is dropped one byte at a time. The next
                // frame is only found on the next receive event.
                if (_DataCache[1] != 0x55)
                {
                    _DataCache.RemoveRange(0, 1);
                    return null;
                }
            }

            if (_DataCache.Count >= 19)
            {
                // The byte sum wraps modulo 256, plus 1. For example, bytes 0–17 summing to 0x1FE
                // give 0xFE + 1 = 0xFF, which byte 18 must equal. On a mismatch, one byte is
                // dropped to resync.
                byte crc = 0;
                for (int i = 0; i < 18; i++)
                {
                    crc += _DataCache[i];
                }
                crc += 1;

                if (crc != _DataCache[18])
                {
                    _DataCache.RemoveRange(0, 1);
                    return null;
                }

                List<byte> weight = new List<byte>();
                // In the status byte, bit 0 marks a stable reading and bit 4 marks a negative
                // weight.
                int status = _DataCache[15];
                string stable = (status & 1) == 1 ? "1" : "0";
                if (((status & 0x10) >> 4) == 1)
                {
                    // Bytes 12–14 hold the weight low byte first, so they are reversed to
                    // big-endian. With the sign bit, 0xFF fills the top byte, so F0 FF FF becomes
                    // "FFFFFFF0", which Int32.Parse reads as -16.
                    weight.AddRange(new byte[] { 0xFF, _DataCache[14], _DataCache[13], _DataCache[12] });
                }
                else
                {
                    weight.AddRange(new byte[] { 0x00, _DataCache[14], _DataCache[13], _DataCache[12] });
                }

                string hexWeight = ByteArrayToHexString(weight.ToArray());
                string decimalWeight = Int32.Parse(hexWeight, System.Globalization.NumberStyles.HexNumber).ToString();

                //remove current response
                _DataCache.RemoveRange(0, 19);

                //remove previous responses
                if (_DataCache.Count > 64)
                {
                    // If more than 64 bytes are still queued after this frame, they are discarded
                    // rather than reported later.
                    _DataCache.Clear();
                }

                // Weight is a decimal string without a scale factor, and Stable is "1" or "0".
                return new { Weight = decimalWeight, Stable = stable, Name = "Selnovio" };
            }

            return null;
        }


        public static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                // Each byte becomes two hex digits, padded with a leading zero. The result is
                // uppercased at the end.
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
            }
            return sb.ToString().ToUpper();
        }
    }
}
