/*
 * Holds port settings (buffer size, read and write timeouts, and three command byte arrays) behind
 * public getters and internal setters, and turns one line read from a SerialPort into an object
 * with weight and type "ACS_A". Nothing in DataReceived reads the stored settings.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace Device.ACS_ADll
{
    public class ACS_AReceive
    {
        private int receiveBufferSize = 22;
        private int readTimeOut = 2000;
        private int writeTimeOut = 2000;
        /// <summary>
        /// These arrays are null until their internal setters run, and the getters return the
        /// stored array itself.
        /// </summary>
        private byte[] initOrder;
        private byte[] tareOrder;
        private byte[] zeroOrder;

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

        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            // Has no try/catch, so read timeouts and other port errors propagate to the caller.
            string text = ((SerialPort)sender).ReadLine();
            // Counts bytes in Encoding.Default, so a non-ASCII character can count as more than
            // one; any line over 22 bytes gives null.
            int byteCount = Encoding.Default.GetBytes(text).Length;
            object result;
            if (byteCount > 22)
            {
                result = null;
            }
            else
            {
                text = text.Replace("\r", "").Replace("\n", "");
                // Line breaks are removed and the first space-separated token is kept, so "  12.50
                // kg\r" becomes weight "12.50". A blank or all-space line leaves no token, and the
                // [0] index throws.
                result = new
                {
                    weight = text.Split(new char[]
                    {
                ' '
                    }, StringSplitOptions.RemoveEmptyEntries)[0],
                    type = "ACS_A"
                };
            }
            return result;
        }

    }
}
