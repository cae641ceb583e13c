/*
 * Parses one line read from a SerialPort into an object with weight and type "ACS_A_Default",
 * holding the same kind of settings as ACS_AReceive but with 1000 ms timeouts. It differs from
 * ACS_AReceive in that every failure while reading or parsing is caught and returned as a weight
 * of "-1". Lines longer than 22 bytes give null. The stored settings are not used by the parsing.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace Device.ACS_ADll
{
    public class DefaultReceive
    {
        private int receiveBufferSize = 22;
        /// <summary>
        /// Both timeout defaults are 1000 ms, against 2000 ms in ACS_AReceive.
        /// </summary>
        private int readTimeOut = 1000;
        private int writeTimeOut = 1000;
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
            var port = (SerialPort)sender;
            // Covers a read timeout, a closed port and a blank line whose token index fails, all
            // of which give the "-1" weight object below instead of an exception.
            try
            {
                string text = port.ReadLine();
                int byteCount = Encoding.Default.GetBytes(text).Length;
                object result;
                // The byte count uses Encoding.Default, so 23 ASCII characters give null, and
                // fewer characters can exceed the limit when some take several bytes.
                if (byteCount > 22)
                {
                    result = null;
                }
                else
                {
                    text = text.Replace("\r", "").Replace("\n", "");
                    // "+0001.25 g\r" loses its line break and splits on spaces with empty entries
                    // dropped, giving weight "+0001.25".
                    result = new
                    {
                        weight = text.Split(new char[]
                        {
                    ' '
                        }, StringSplitOptions.RemoveEmptyEntries)[0],
                        type = "ACS_A_Default"
                    };
                }
                return result;
            }
            catch
            {
                // Callers can tell this failure apart from a null result (line too long) and from
                // a parsed reading by the "-1" weight.
                return new
                {
                    weight = "-1",
                    type = "ACS_A_Default"
                };
            }
        }
    }
}
