/*
 * Reads one line from a serial port, matches it against a weighing-frame pattern, and returns an
 * anonymous object of string fields, or null when the line fails the pattern or a number fails to
 * parse. Each successful parse updates GrossCache, which GetTareOrder reads to pick its command
 * bytes, so the tare command follows the most recent matched frame. Timeouts, buffer size and
 * command arrays are held in fields set by internal setters and read through public getters.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace Device.priveniaDll
{
    public class priveniaReceive
     {
        private byte[] initOrder = null;
        private int receiveBufferSize = 31;
        private byte[] tareOrder = null;
        private byte[] zeroOrder = null;
        private int readTimeOut = 2000;
        private int writeTimeOut = 2000;
        /// <summary>
        /// Written only by DataReceived on a matched frame; starting false means GetTareOrder
        /// returns the T command until a frame reports N in its mode field.
        /// </summary>
        private bool GrossCache = false;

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
            // GrossCache comes from the last parsed frame, so the tare command depends on whether
            // that frame reported net mode.
            if (GrossCache)
            {
                //Q回皮
                return new byte[] { 0x51, 0x0D, 0x0A };
            }
            else
            {
                //T去皮命令
                return new byte[] { 0x54, 0x0D, 0x0A };
            }
        }

        internal void SetTareOrder(byte[] value)
        {
            tareOrder = value;
        }

        public byte[] GetZeroOrder()
        {
            //Z归零命令
            return new byte[] { 0x5A, 0x0D, 0x0A };
        }

        internal void SetZeroOrder(byte[] value)
        {
            zeroOrder = value;
        }

        /// <summary>
        /// The sender must be a SerialPort or the cast throws InvalidCastException.
        /// </summary>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            var com = (SerialPort)sender;

            // ReadLine blocks until the NewLine sequence or the read timeout, which throws
            // TimeoutException to the caller.
            var input = com.ReadLine();
            //=     10.60,     00.00KGS,N,G,S,40<CR><LF>
            string cmd = @"^=\s*(?<Tare>(\-|\+)?\d+\.\d+)\,\s*(?<Net>(\-|\+)?\d+\.\d+)(?<Unit>[a-zA-Z]+)\,(?<Zero>(N|Z)?)\,(?<Gross>(G|N)?)\,(?<Stab>(S|N)?)\,\d{2}[\r|\r\n]$";
            // Tare and Net each need digits on both sides of the decimal point with an optional
            // sign, the unit letters must follow Net directly, and the Zero, Gross and Stab fields
            // may be empty, which yields empty group values.
            Regex re = new Regex(cmd);
            var match = re.Match(input);
            if (match.Success)
            {
                var tare = match.Groups["Tare"].Value;
                var net = match.Groups["Net"].Value;
                var zero = match.Groups["Zero"].Value;
                var gross = match.Groups["Gross"].Value;
                var stab = match.Groups["Stab"].Value;

                double outNet;
                // Despite the names, outNet holds the Tare field and outGross the Net field.
                if (!double.TryParse(tare, out outNet)) return null;
                double outGross;
                if (!double.TryParse(net, out outGross)) return null;
                //因反馈结果均去掉小数点, 所以此处转值后需要乘以1000
                net = (outGross * 1000).ToString();
                // Example: a Tare field of "+2.50" parses to 2.5 and becomes "2500"; "00.00"
                // becomes "0".
                tare = (outNet * 1000).ToString();
                //是否稳定
                stab = "S".Equals(stab) ? "1" : "0";
                //净重校验
                GrossCache = "N".Equals(gross);
                // A mode field of "N" gives "1"; "G" or an empty field gives "0".
                gross = GrossCache ? "1" : "0";

                // Weight carries the scaled Net field.
                return new { Weight = net, Tare = tare, IsStable = stab, IsGross = gross, tag = "privenia" };
            }
            else return null;
        }
    }
}
