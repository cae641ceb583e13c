/*
 * Reassembles and decodes scale frames from serial data. DataReceived appends each read to
 * pendingBytes, ResolveData checks and decodes the frame at the front, and TrimPending drops that
 * frame once it is whole. A frame starts with 0xAB and has a 13-byte header whose byte 12 is the
 * byte sum of bytes 0 to 11. The payload length sits in bytes 10 and 11, and two CRC bytes follow
 * the payload, for 15 + length bytes in all. The command arrays and timeouts are handed to callers
 * through getters and replaced through internal setters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Device.QuanotraOS2XDll
{
    /// <summary>
    /// AClassOS2X接收类
    /// </summary>
    public class QuanotraOS2XReceive
    {
        /// <summary>
        /// The getters return these arrays themselves, so a caller that changes one changes what
        /// every later caller gets.
        /// </summary>
        private byte[] initOrder = { 0x3C, 0x44, 0x42, 0x3E, 0x09 };
        private byte[] frequencyOrder = { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x01, 0x0A, 0x00, 0x00, 0x00, 0x00, 0x36 };
        private byte[] tareOrder = { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x04, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2F };
        private byte[] zeroOrder = { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2E };
        /// <summary>
        /// 和设备同步频率
        /// </summary>
        public byte[] GetFrequencyOrder()
        {
            return frequencyOrder;
        }


        internal void SetFrequencyOrder(byte[] value)
        {
            frequencyOrder = value;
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

        /// <summary>
        /// 缓冲区数据量
        /// </summary>
        public int GetReceiveBufferSize()
        {
            return receiveBufferSize;
        }

        private int receiveBufferSize = 64;//一帧数据大小

        internal void SetReceiveBufferSize(int value)
        {
            receiveBufferSize = value;
        }

        /// <summary>
        /// 去皮命令
        /// </summary>
        public byte[] GetTareOrder()
        {
            return tareOrder;
        }


        internal void SetTareOrder(byte[] value)
        {
            tareOrder = value;
        }

        /// <summary>
        /// 清零
        /// </summary>
        /// <returns></returns>
        public byte[] GetZeroOrder()
        {
            return zeroOrder;
        }


        internal void SetZeroOrder(byte[] value)
        {
            zeroOrder = value;
        }

        private int readTimeOut = 2000;//读超时
        private int writeTimeOut = 2000;//写超时
        /// <summary>
        /// Bytes of a frame that is not yet complete, kept between DataReceived calls.
        /// </summary>
        private readonly List<byte> pendingBytes = new List<byte>();

        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            //***1.当把波特率设置太高，传送速度太快的时候,应用程序并没有触发EOF事件，造成数据包堆积,一样会触发下一个串口事件。
            if (es.EventType == SerialData.Eof) return null;
            // When more than 1024 bytes are waiting, they are discarded and the method pauses 70
            // ms before reading.
            SerialPort port = (SerialPort)sender;
            //***2.如果不能及时处理数据，生成的数据太多会占用很多缓存，当内存耗尽时，程序会抛出异常OutOfMemoryException。
            if (port.BytesToRead > 1024)
            {
                port.DiscardInBuffer(); Thread.Sleep(70);
            }
            //缓冲区大小
            byte[] readBuffer = new byte[receiveBufferSize];
            //通过缓冲区读数据
            int count = port.Read(readBuffer, 0, receiveBufferSize);
            // Only the bytes actually read are appended; an unfinished frame is kept for the next event.
            pendingBytes.AddRange(readBuffer.Take(count));
            // Every whole frame held is decoded and dropped, and the last reading is returned, so
            // unread frames do not pile up and the reading stays current.
            object result = null;
            int before;
            do
            {
                // The loop stops when nothing is left or when a pass removed no bytes, which means
                // the front frame is still incomplete.
                before = pendingBytes.Count;
                object one;
                try
                {
                    one = ResolveData(pendingBytes);
                }
                finally
                {
                    // TrimPending runs even if ResolveData throws, so a complete frame that failed
                    // to decode is still removed before the exception leaves.
                    TrimPending();
                }
                if (one != null)
                    result = one;
            }
            while (pendingBytes.Count > 0 && pendingBytes.Count < before);
            return result;
        }

        private void TrimPending()
        {
            // Anything not starting with 0xAB is cleared, and a header under 13 bytes is kept to
            // wait for more data. Once 15 + length bytes are held, the frame is removed; for a
            // length of 12 in bytes 10 and 11, that is 27 bytes.
            if (pendingBytes.Count == 0 || pendingBytes[0] != 0xAB) { pendingBytes.Clear(); return; }
            if (pendingBytes.Count < 13) return;
            int len = (pendingBytes[10] << 8) | pendingBytes[11];
            if (pendingBytes.Count >= 15 + len) pendingBytes.RemoveRange(0, 15 + len);
        }

        public object ResolveData(List<byte> list)
        {
            // Bytes before the first 0xAB are removed from the caller's list, which is
            // pendingBytes.
            var r1 = list.FindIndex(i => i == 0xAB);
            if (r1 == -1)
                return null;
            list.RemoveRange(0, r1);
            if (list.Count() < 13)
                return null;
            // The sum wraps within a byte, so 0xAB + 0x80 + 0x83 adds up to 0xAE, not 0x1AE.
            byte r = 0;
            for (int i = 0; i < 12; i++)
            {
                r += list[i];
            }
            if (list[5] == 0x83 &&
                r == list[12])
            {
                var lgm = StringUtils.ByteArrayToHexString(new byte[] { list[10], list[11], });
                // Bytes 10 and 11 form a big-endian payload length, and nothing is decoded until
                // 15 + length bytes are present.
                var len = Int32.Parse(lgm, System.Globalization.NumberStyles.HexNumber);

                if (list.Count() < 15 + len)
                    return null;
                // StringUtils.Crc16check is given the payload and the two bytes after it. On
                // failure, the leading 0xAB is dropped and the scan restarts at the next 0xAB.
                var checkSuccess = StringUtils.Crc16check(list.Skip(13).Take(len).ToArray(), new byte[] { list[13 + len], list[14 + len], }, true);
                if (!checkSuccess)
                {
                    list.RemoveRange(0, 1);
                    return ResolveData(list);
                }

                // The payload fields are the status at byte 13, the accuracy at 14, the net sign
                // at 17 with the net magnitude at 18 to 20, and the tare sign at 21 with its
                // magnitude at 22 to 24.
                int status = Convert.ToInt32(list[13]);
                int accuracy = Convert.ToInt32(list[14]);
                string state = (status & 0x01) == 0x01 ? "1" : "0";
                // In the status byte, bit 1 marks an out-of-range reading, reported as sign "-1"
                // with state "2". The sister class QuanotraOS2X reports this same case with "0".
                if (((status & 0x02) >> 1) == 0x01)
                {
                    string sign = "-1";
                    string value = "0";
                    state = "2";

                    string uuw_accuracy = accuracy.ToString();
                    return new { res = sign, res2 = value, err = uuw_accuracy, state = state, _Name = "QuanotraOS2X" };
                }

                if (accuracy == 1)
                {
                    // A sign byte of 0x80 adds a minus, and bytes 00 03 E8 give "0003E8" and then
                    // "1000".
                    var signNet = Convert.ToInt32(list[17]) == 0x80 ? "-" : "";
                    var hexNetW = StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20], });
                    var netWeight = int.Parse(hexNetW, System.Globalization.NumberStyles.HexNumber).ToString();
                    netWeight = signNet + netWeight;

                    var signTare = Convert.ToInt32(list[21]) == 0x80 ? "-" : "";
                    var hexTare = StringUtils.ByteArrayToHexString(new byte[] { list[22], list[23], list[24], });
                    var tare = int.Parse(hexTare, System.Globalization.NumberStyles.HexNumber).ToString();
                    tare = signTare + tare;


                    var res2 = netWeight;
                    var err = accuracy.ToString();
                    return new { res = res2, res2 = tare, err = err, state = state, _Name = "QuanotraOS2X" };
                }
                else if (accuracy == 0)
                {
                    //因为这个型号的稳定性只会是0,所以直接用4字节做结果
                    var signNet = Convert.ToInt32(list[17]) == 0x80 ? "-" : "";
                    var hexNetW = StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20], });
                    var netWeight = int.Parse(hexNetW, System.Globalization.NumberStyles.HexNumber).ToString();
                    netWeight = signNet + netWeight;

                    var res2 = "0";
                    var res = netWeight;
                    var err = accuracy.ToString();
                    return new { res = res, res2 = res2, err = err, state = state, _Name = "QuanotraOS2X" };
                }
                // An accuracy other than 0 or 1 yields null, though TrimPending still drops the
                // frame.
                return null;
            }
            else
            {
                // A frame of another type, or one whose header sum does not match, is written to
                // the trace in hex, and its first byte is dropped before rescanning.
                Trace.WriteLine(StringUtils.ByteArrayToHexString(list.ToArray()));
                list.RemoveRange(0, 1);
                return ResolveData(list);
            }
        }
    }
}
