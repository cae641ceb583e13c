/*
 * Holds the scale's settings: command byte arrays, a receive buffer size, and read and write
 * timeouts. Each has a public getter and an internal setter, so only this assembly can change
 * them. DataReceived is shaped like a serial event handler but returns the parsed reading instead
 * of calling a listener.
 */
using System;
using System.IO.Ports;

namespace Device.WINTECS363Dll
{
    public class WINTECS363Receive
    {


        //调用接口初始化时的显示指令
        private byte[] initOrder = null;
        //接收缓冲区大小，单位为Bytes
        private int receiveBufferSize = 64;
        //去皮指令
        private byte[] tareOrder = null;
        //归零指令	
        private byte[] zeroOrder = null;
        //超时时间，单位毫秒
        private int readTimeOut = 2000;
        //超时时间，单位毫秒
        private int writeTimeOut = 2000;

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
        /// The sender must be a SerialPort or the cast throws. ReadLine blocks until a newline
        /// arrives or the port's read timeout runs out, and unlike the WINTECS363 handler, any read
        /// or parse exception goes to the caller.
        /// </summary>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            SerialPort Port = (SerialPort)sender;
            String result = Port.ReadLine();
            // Same conversion as in WINTECS363, six characters from index 5 multiplied by 1000, so
            // "00.500" in that position becomes "500".
            var content = (Convert.ToInt32(Convert.ToDouble(result.Substring(5, 6), System.Globalization.CultureInfo.InvariantCulture) * 1000)).ToString() ?? "";
            // Port holds a fixed device tag, not the serial port's name.
            var weight_object = new { Content = content, Port = "WINTECS363" };
            return weight_object;
        }
    }
}
