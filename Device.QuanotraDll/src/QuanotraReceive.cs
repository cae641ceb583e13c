/*
 * Holds the byte commands, buffer size and timeouts for a scale protocol behind public getters and
 * setters that only this assembly can call, and parses received serial data into a weight object.
 * DataReceived takes a SerialPort event, reads receiveBufferSize bytes and applies the same header
 * and seven-character weight rule as Quanotra's listen handler. It returns null when the header
 * does not match.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace Device.QuanotraDll
{
    /// <summary>
    /// Acals 用于发送和接收数据类 持接只取数据别的不管
    /// </summary>
    public class QuanotraReceive
    {
        /// <summary>
        /// 获取读重量指令。
        /// </summary>
        /// <returns>返回字节数组。</returns>
        public byte[] GetFrequencyOrder()
        {
            // Returns the array field itself, so a caller's change to its contents shows in every
            // later call.
            return frequencyOrder;
        }
        /// <summary>
        /// internal: only code in this assembly can replace the commands or settings.
        /// </summary>
        internal void SetFrequencyOrder(byte[] value)
        {
            frequencyOrder = value;
        }
        /// <summary>
        /// 得到超时读取值
        /// </summary>
        /// <returns></returns>
        public int GetReadTimeOut()
        {
            // Returns the stored value, 2000 unless changed through SetReadTimeOut.
            return readTimeOut;
        }
        /// <summary>
        /// 设置读取超时值
        /// </summary>
        /// <param name="value"></param>
        internal void SetReadTimeOut(int value)
        {
            readTimeOut = value;
        }
        /// <summary>
        /// 写入超时读取值
        /// </summary>
        /// <returns></returns>
        public int GetWriteTimeOut()
        {
            return writeTimeOut;
        }
        /// <summary>
        /// 设置写取超时值
        /// </summary>
        /// <param name="value"></param>
        internal void SetWriteTimeOut(int value)
        {
            writeTimeOut = value;
        }
        /// <summary>
        /// 得到端口初始化指令字节数组。
        /// </summary>
        /// <returns>返回字节数组。</returns>
        public byte[] GetInitOrder()
        {
            return initOrder;
        }
        internal void SetInitOrder(byte[] value)
        {
            initOrder = value;
        }
        /// <summary>
        /// 接收数据最小字节长度
        /// </summary>
        /// <returns></returns>
        public int GetReceiveBufferSize()
        {
            // Also the number of bytes DataReceived asks for on each event; 64 by default.
            return receiveBufferSize;
        }
        internal void SetReceiveBufferSize(int value)
        {
            receiveBufferSize = value;
        }
        /// <summary>
        /// 获取去皮指令
        /// </summary>
        /// <returns>返回字节数组</returns>
        public byte[] GetTareOrder()
        {
            // Null unless set through SetTareOrder.
            return tareOrder;
        }
        internal void SetTareOrder(byte[] value)
        {
            tareOrder = value;
        }
        /// <summary>
        /// 获取归零指令
        /// </summary>
        /// <returns></returns>
        public byte[] GetZeroOrder()
        {
            // Null unless set through SetZeroOrder.
            return zeroOrder;
        }
        internal void SetZeroOrder(byte[] value)
        {
            zeroOrder = value;
        }
        /// <summary>
        /// 返回实时数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="es"></param>
        /// <returns></returns>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            // The sender must be a SerialPort; any other object throws InvalidCastException.
            SerialPort sp = (SerialPort)sender;
            byte[] ReceivedData = new byte[receiveBufferSize];
            // SerialPort.Read can return fewer bytes than requested; positions not filled stay
            // zero in the decoded string.
            sp.Read(ReceivedData, 0, receiveBufferSize);
            String s = Encoding.Default.GetString(ReceivedData);
            int n = s.IndexOf(Convert.ToChar(1));
            // With no byte 1 in the data, n is -1 and this tests s[0]. A marker in the last
            // position makes s[n + 1] throw IndexOutOfRangeException to the caller.
            if (s[n + 1] == Convert.ToChar(2))
            {
                // The weight text is seven characters starting three after the marker; for example
                // "012.500" becomes 12.5 and then "12500".
                string strWeight = s.Substring(s.IndexOf(Convert.ToChar(1)) + 3, 7);

                // A non-numeric weight throws FormatException, which this method leaves to its
                // caller.
                strWeight = (Convert.ToInt32(Convert.ToDouble(strWeight) * 1000)).ToString() ?? "";

                return new
                {
                    Weight = strWeight,
                    Name = "Quanotra"
                }; ;
            }
            // Null means the byte after the first marker was not the expected header byte 2.
            return null;
        }

        //初始化指令
        private byte[] initOrder = new byte[] { (byte)60, (byte)80, (byte)66, (byte)62 ,(byte)9};

        //读重量指令
        private byte[] frequencyOrder = new byte[] { 171, 0, 0, 0, 0, 128, 1, 10, 0, 0, 0, 0, 54 };
        //接收的字节数
        private int receiveBufferSize = 64;

        //去皮指令，各厂商均不同。
        private byte[] tareOrder = null;

        //归零指令
        private byte[] zeroOrder = null;

        //端口超时
        private int readTimeOut = 2000;

        private int writeTimeOut = 2000;
    }
}
