/*
 * Holds the scale's command byte arrays and a frame parser for callers that manage the SerialPort
 * themselves. DataReceived is called from a port's DataReceived event: it reads one buffer,
 * decodes a frame with the same layout the NORVONEX class uses, and returns an anonymous weight
 * object or null. The decoded weights are stored so that GetTareOrder can build the tare command
 * from them. The setters are internal, so only this assembly can change the orders, timeouts and
 * buffer size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace Device.NORVONEXDll
{
    public class NORVONEXReceive
    {
        /// <summary>
        /// The same start sequence that NORVONEX writes during setup.
        /// </summary>
        private byte[] initOrder = new byte[] { 0x1B, 0x01, 0x02, 0x1B, 0x00, 0x03, 0x0A };

        public int GetReadTimeOut()
        {
            return readTimeOut;
        }

        internal void SetReadTimeOut(int value)
        {
            readTimeOut = value;
        }

        private int readTimeOut = 5000;

        public int GetWriteTimeOut()
        {
            return writeTimeOut;
        }

        internal void SetWriteTimeOut(int value)
        {
            writeTimeOut = value;
        }

        private int writeTimeOut = 5000;

        public byte[] GetInitOrder()
        {
            return initOrder;
        }

        internal void SetInitOrder(byte[] value)
        {
            initOrder = value;
        }

        /// <summary>
        /// Number of bytes read on each DataReceived call.
        /// </summary>
        private int receiveBufferSize = 48;

        public int GetReceiveBufferSize()
        {
            return receiveBufferSize;
        }

        internal void SetReceiveBufferSize(int value)
        {
            receiveBufferSize = value;
        }

        /// <summary>
        /// Built on each call from the last decoded frame. It is net plus tare as four big-endian
        /// bytes after 1B 02 01, or 1B 02 00 when the sum is not positive. For example, 1500 gives
        /// 1B 02 01 00 00 05 DC.
        /// </summary>
        public byte[] GetTareOrder()
        {
            if (_NetWeight + _TareWeight > 0)
            {
                Byte[] _b1 = new Byte[] { 0x1B, 0x02, 0x01 };
                Byte[] _b2 = Integer2byte(_NetWeight + _TareWeight, 8);
                Byte[] _bll = new byte[_b1.Length + _b2.Length];
                _b1.CopyTo(_bll, 0);
                _b2.CopyTo(_bll, _b1.Length);
                return _bll;
            }
            else
            {
                return new Byte[] { 0x1B, 0x02, 0x00 };
            }
        }

        internal void SetTareOrder(byte[] value)
        {
            tareOrder = value;
        }

        private byte[] tareOrder =null;

        public byte[] GetZeroOrder()
        {
            return zeroOrder;
        }

        internal void SetZeroOrder(byte[] value)
        {
            zeroOrder = value;
        }

        private byte[] zeroOrder = new Byte[] { 0x5A };

        /// <summary>
        /// The sender must be a SerialPort. Returns null when the read lacks two 0x01 markers or
        /// the frame's second byte is not 0x02. Read timeouts and parse errors are not caught here
        /// and reach the caller.
        /// </summary>
        public Object DataReceived(Object sender, SerialDataReceivedEventArgs es)
        {
            SerialPort portTemp = (SerialPort)sender;
            byte[] b = new Byte[receiveBufferSize];
            portTemp.Read(b, 0, receiveBufferSize);
            int ii = b.ToList().FindIndex(i => i == 0x01);
            if (ii == -1) return null;
            int indexOf01two = b.ToList().FindIndex(ii+1, i => i == 0x01);
            if (indexOf01two == -1) return null;

            var newb2 = b.ToList().Skip(ii).Take(indexOf01two - ii).ToList();

            // Frame layout: text numbers at bytes 2-8 (net) and 11-17 (tare), each multiplied by
            // 1000, and a status byte at 20 whose bit 0x20 gives tare status and bit 0x08 gives
            // stable.
            if (newb2[1] == 0x02)
            {
                int state = System.Convert.ToInt32(newb2[20]);
                int tareStatus = (state & 0x20) >> 5;
                var newNetb = newb2.Skip(2).Take(7).ToArray();
                int netWeightTrue = Convert.ToInt32(Convert.ToDouble(Encoding.Default.GetString(newNetb)) * 1000);
                var newPoundb = newb2.Skip(11).Take(7).ToArray();
                int poundTrue = Convert.ToInt32(Convert.ToDouble(Encoding.Default.GetString(newPoundb)) * 1000);
                int stable = (state & 0x08) >> 3;

                this._NetWeight = netWeightTrue;
                this._TareWeight = poundTrue;
                this._Stable = stable;
                this._TareStatus = tareStatus;

                return new { netWeight = netWeightTrue, tareWeight = poundTrue, tareStatus = tareStatus, stable = stable.ToString(), type = "NORVONEX" };
            }
            else
                return null;
        }



        /// <summary>
        /// Filled by DataReceived and read by GetTareOrder. They are zero until the first frame is
        /// decoded.
        /// </summary>
        private int _NetWeight = 0;   //毛数值
        private int _TareWeight = 0;  //皮数值
        private int _TareStatus = 0;
        private int _Stable = 0;

        /// <summary>
        /// 整形转换字节
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private byte[] Integer2byte(int b, int count)
        {
            // Same hex conversion as in NORVONEX, so 1500 with count 8 gives 00 00 05 DC.
            string s10 = "";
            
            string s16 = b.ToString("X");
            if (s16.Length % 2 == 1)
            {
                s16 = "0" + s16;
            }
            s10 = s16.ToUpper();
            StringBuilder sb = new StringBuilder(s10);

            if (count > s10.Length)
            {
                for (int i = 0; i < count - s10.Length; i++)
                {
                    sb.Insert(0, "0");
                }
            }
            else
            {
                sb.Remove(0, s10.Length - count);
            }
            string s = sb.ToString();
            byte[] data = new byte[s.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            return data;
        }
    }
}
