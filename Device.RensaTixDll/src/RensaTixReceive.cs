/*
 * Holds settings for a weighing device, each read through a public getter and changed only through
 * an internal setter, and parses one serial frame per call to DataReceived. That method reads
 * receiveBufferSize bytes from the port passed as sender. It returns an anonymous object with
 * weight and DeviceName properties, or null when no usable LF-CR pair is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Device.RensaTixDll
{
    public class RensaTixReceive
    {
        private byte[] initOrder = null;//初始化仪表的数据
        private int receiveBufferSize = 32;//接收数据的大小
        private byte[] tareOrder = null;//置皮的指令
        private byte[] zeroOrder = null;//清零的指令
        private int readTimeOut = 5000;//接收数据超时时间
        private int writeTimeOut = 5000;//发送数据超时时间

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
        /// Uses the same frame layout as RensaTix: LF, CR, then five ASCII weight characters.
        /// </summary>
        public object DataReceived(Object sender, System.IO.Ports.SerialDataReceivedEventArgs es)
        {
            // The sender must be a SerialPort, as it is when this method handles that port's
            // DataReceived event; any other object throws InvalidCastException.
            System.IO.Ports.SerialPort sp = (System.IO.Ports.SerialPort)sender;
            // The size is read on each call, so SetReceiveBufferSize takes effect with the next
            // frame.
            byte[] bufferChars = new byte[receiveBufferSize];
            sp.Read(bufferChars, 0, receiveBufferSize);
            List<byte> data = bufferChars.ToList();

            var emptyNumber = data.Count(i => i == 0x20);
            var isError = emptyNumber == receiveBufferSize;
            // An all-space frame is returned as weight "-1" here, not "0" as RensaTix reports.
            if (isError)
            {
                return new { weight = "-1", DeviceName = "RensaTix" };
            }
            var i0aIndex = data.FindIndex(i => i == 0x0A);
            // A missing 0x0A, or one in the last byte, leaves no CR to check.
            if (i0aIndex < 0 || i0aIndex + 1 >= data.Count)
            {
                return null;
            }
            var bufferLast = data[i0aIndex + 1];
            if (bufferLast == 13)
            {
                // Example: with LF at index 0 and CR at 1, bytes 2 to 6 become the weight string,
                // or fewer bytes if the buffer ends sooner.
                var buffCharArr = data.Skip(i0aIndex + 2).Take(5).ToArray();
                var str = System.Text.Encoding.ASCII.GetString(buffCharArr);
                return new { weight = str, DeviceName = "RensaTix" };
            }
            // An LF followed by any byte other than CR yields null, the same as a missing LF.
            return null;
        }
    }
}
