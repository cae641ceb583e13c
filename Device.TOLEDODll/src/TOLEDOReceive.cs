/*
 * Holds settings for the device (an init command, a read size, read and write timeouts and
 * optional tare and zero commands), with public getters and internal setters. DataReceived parses
 * incoming serial data the same way as TOLEDO's handler, but returns a Tuple of the integer weight
 * string and the tag "TOLEDO", or null when no frame is found, and lets any exception reach the
 * caller.
 */
using System;

namespace Device.TOLEDODll
{
    public class TOLEDOReceive
    {
        /// <summary>
        /// The same five-byte command that TOLEDO sends on setup.
        /// </summary>
        byte[] initOrder = new byte[] { 0x04, 0x02, 0x31, 0x30, 0x03 };
        /// <summary>
        /// Number of bytes DataReceived reads in one call.
        /// </summary>
        int receiveBufferSize = 40;
        /// <summary>
        /// Null until set; there is no default tare or zero command.
        /// </summary>
        byte[] tareOrder = null;
        byte[] zeroOrder = null;
        int readTimeOut = 5000;
        int writeTimeOut = 5000;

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
        /// 接收到的数据回调处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="es"></param>
        /// <returns></returns>
        public object DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs es)
        {
            // sender must be a SerialPort; any other type throws InvalidCastException.
            System.IO.Ports.SerialPort com = (System.IO.Ports.SerialPort)sender;

            byte[] buffer = new byte[receiveBufferSize];

            // Read may return fewer bytes than asked; unfilled positions stay zero and decode as
            // NUL characters.
            com.Read(buffer, 0, receiveBufferSize);

            var content = System.Text.Encoding.Default.GetString(buffer);

            int indexstx = content.IndexOf(Convert.ToChar(2));
            // A missing STX gives -1 here, and IndexOf with a start of -1 throws to the caller.
            int indexetb = content.IndexOf(Convert.ToChar(3), indexstx);

            if (indexstx < indexetb && indexstx < 41 && indexetb < 65)//保证数据完整性
            {
                string ccc = content.Substring(indexstx, 26);
                var value = ccc.Substring(6, 5);
                value = Convert.ToInt32(Convert.ToDouble(value)).ToString();//浮点型转换成int型

                // The weight is paired with a source tag, unlike TOLEDO's one-element tuple.
                return new Tuple<string, string>(value,"TOLEDO");
            }
            // Null means this read held no frame that passed the checks.
            return null;
        }
    }
}
