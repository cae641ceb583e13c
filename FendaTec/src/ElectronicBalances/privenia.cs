/*
 * Reads framed weight messages from a serial balance and passes each change to the inherited
 * Listener in thousandths. GetWeightLoop builds the shared static port through Init from the
 * inherited device settings, opens it and attaches a DataReceived handler. The handler looks for a
 * char 1 followed by a char 2 in each 64-byte read. CloseCom waits on the Initing, Opening and
 * Listening flags and raises Closing so later handler runs return early.
 */
using log4net;
using System;

using System.IO.Ports;
using System.Reflection;

using FendaTec.Core.Abstract;



namespace FendaTec.ElectronicBalances
{
    internal class privenia : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Shared by all privenia instances; Init replaces it.
        /// </summary>
        public static SerialPort _SerialPort;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void CloseCom()
        {
            if (Closing)
            {
                return;
            }
            while (Initing)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            while (Opening)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            Closing = false;
        }


        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                string sBuffer = "";
                // Last reported weight, held in the handler's closure and reset on each
                // GetWeightLoop call.
                string sscache = "";
                logger.Info("case privenia");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                }
                catch (Exception sr)
                {
                    logger.Error("privenia open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        byte[] sData = new byte[64];
                        // The 150 ms pause lets the message accumulate before a single read of up
                        // to 64 bytes.
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(sData, 0, 64);
                        string s = System.Text.Encoding.Default.GetString(sData);
                        sBuffer = s;
                        // The marker is the first char 1. If there is none, xIndex is -1 and the
                        // check below tests the first character.
                        int xIndex = s.IndexOf(Convert.ToChar(1));
                        // Blocks without a char 2 right after the marker are dropped without
                        // logging.
                        if (s[xIndex + 1] == Convert.ToChar(2))
                        {
                            try
                            {
                                // The weight is the 7 characters starting three positions after
                                // char 1, so one character sits between char 2 and the value.
                                string ss = s.Substring(s.IndexOf(Convert.ToChar(1)) + 3, 7);
                                // Parsed with the invariant culture, scaled by 1000 and rounded,
                                // so "  1.234" becomes "1234". Non-numeric text throws, and the
                                // inner catch logs it without reporting a value.
                                ss = Convert.ToInt32(Convert.ToDouble(ss, System.Globalization.CultureInfo.InvariantCulture) * 1000).ToString() ?? "";
                                if (!ss.Equals(sscache))
                                {
                                    logger.Info("invoke ss =>>" + ss);
                                    sscache = ss;
                                    Listener?.Invoke(ss);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.Error("privenia err", e);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {

                    }
                    catch (Exception ex)
                    {
                        logger.Error("case privenia", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


        /// <summary>
        /// Returns false, leaving the field as it was, when the device has no port name or a
        /// setting fails to convert.
        /// </summary>
        public bool Init()
        {
            Initing = true;
            bool portConfigured = false;
            try
            {

                string currentPort = device.port;
                if (!string.IsNullOrEmpty(currentPort))
                {

                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }

                    _SerialPort = new SerialPort(currentPort,
                        Convert.ToInt32(device.baudrate),
                        (Parity)Enum.Parse(typeof(Parity), device.parity),
                        Convert.ToInt32(device.databits),
                        (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // Raised once 64 bytes are buffered, which matches the handler's read size.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    portConfigured = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("privenia init err", ex);
            }
            Initing = false;
            return portConfigured;
        }


        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] str)
        {
            // A missing port is built first; if Init fails, the write is skipped.
            if (_SerialPort == null && !Init()) return;
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(str, 0, str.Length);
                return;
            }
            // A closed port is opened only for this write and closed again through CloseCom.
            _SerialPort.Open();
            _SerialPort.Write(str, 0, str.Length);
            CloseCom();
        }
    }

}
