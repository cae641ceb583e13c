/*
 * Holds settings for a weighing indicator and parses one weight frame from a serial port event.
 * The setters are internal, so only this assembly can change the stored orders, buffer size and
 * timeouts, while any caller can read them. DataReceived reads receiveBufferSize bytes from the
 * port that raised the event and decodes the weight the same way as the handler in G360, but lets
 * every exception reach its caller.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace Device.G360Dll

{
    /// <summary>
    ///  G360: ME系列应变数字称重仪表 
    /// </summary>
    public class G360Receive
    {
        private byte[] initOrder = null;
        /// <summary>
        /// Bytes read per call to DataReceived; this class does not set it as a port threshold.
        /// </summary>
        private int receiveBufferSize = 40;
        private byte[] tareOrder = null;
        private byte[] zeroOrder = null;
        private int readTimeOut = 5000;
        private int writeTimeOut = 5000;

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

        ///<summary>
        /// 接收到串口数据后触发的事件    
        /// </summary>
        /// <param name="sender">SerialPort类型，触发此事件的串口组件</param>
        /// <param name="es">串口事件，系统自动引发，不用填写</param>
        /// <returns></returns>
        public object DataReceived(Object sender, SerialDataReceivedEventArgs es)
        {
            // Throws InvalidCastException if the sender is not a SerialPort.
            SerialPort sp = (SerialPort)sender;
            byte[] readBuffer = new byte[receiveBufferSize];
            sp.Read(readBuffer, 0, receiveBufferSize);
            string result = Encoding.Default.GetString(readBuffer);
            int index = result.IndexOf("=");
            // The seven characters after '=', or from the start if there is none, are reversed and
            // scaled by 1000: '52.1000' gives 1.25 and then '1250'.
            string weight = result.Substring(index + 1, 7);
            string s1 = new string(weight.ToCharArray().Reverse().ToArray());
            s1 = Convert.ToInt32(Convert.ToDouble(s1) * 1000).ToString() ?? "";
            // Unlike G360, the result also carries Name 'G360', and no delay is applied.
            return new { Weight = s1, Name = "G360" };
        }
    }

}
