/*
 * Reads line-based weight messages from a serial balance and passes each change to the inherited
 * Listener in thousandths. GetWeightLoop builds the shared static port through Init from the
 * inherited device settings, opens it and attaches a DataReceived handler that reads one line per
 * event. A read timeout inside the handler closes the port through CloseCom, which waits on the
 * Initing, Opening and Listening flags. WriteCom() sends the text "open" with CR LF, and
 * WriteCom(byte[]) sends raw bytes.
 */
using log4net;
using Newtonsoft.Json;
using System;

using System.IO.Ports;
using System.Reflection;

using FendaTec.Core.Abstract;
using FendaTec.Utils;



namespace FendaTec.ElectronicBalances
{
    internal class WINTECS363 : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Shared by all WINTECS363 instances.
        /// </summary>
        public static SerialPort _SerialPort;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void CloseCom()
        {
            // Pumps window messages until Init and the open step finish, then sets Closing so
            // handler runs starting from now return early.
            if (Closing) return;
            while (Initing) System.Windows.Forms.Application.DoEvents();
            while (Opening) System.Windows.Forms.Application.DoEvents();
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening) System.Windows.Forms.Application.DoEvents();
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
                // Last reported value, kept in the handler's closure and reset for each
                // GetWeightLoop call.
                string sBuffer = "";
                logger.Info("case WINTECS363");
                try
                {
                    if (!_SerialPort.IsOpen) _SerialPort.Open();
                }
                catch (Exception sr)
                {
                    logger.Error("WINTECS363 open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        // A short 40 ms pause before ReadLine, which then waits up to the 2000 ms
                        // ReadTimeout for the newline.
                        System.Threading.Thread.Sleep(40);
                        string s = _SerialPort.ReadLine();
                        // Characters 5 to 10 of the line are parsed with the invariant culture, so
                        // '.' is the decimal point, then scaled by 1000 and rounded: "01.250"
                        // gives "1250". A line shorter than 11 characters throws, and the general
                        // catch logs it.
                        s = Convert.ToInt32(Convert.ToDouble(s.Substring(5, 6), System.Globalization.CultureInfo.InvariantCulture) * 1000).ToString() ?? "";
                        if (!sBuffer.Equals(s))
                        {
                            logger.Info("s(SerialPort.ReadLine ) =>" + s);
                            sBuffer = s;
                            Listener?.Invoke(s);
                        }
                    }
                    catch (TimeoutException)
                    {
                        // Listening is cleared before CloseCom because CloseCom waits while it is
                        // true, and this run set it; without this line the wait could not end.
                        Listening = false;
                        CloseCom();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case WINTECS363", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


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
                    // A 2000 ms read timeout limits how long ReadLine in the handler waits before
                    // the timeout branch closes the port.
                    _SerialPort.ReadTimeout = 2000;
                    _SerialPort.WriteTimeout = 2000;
                    // DataReceived fires once 64 bytes are buffered. The handler still reads only
                    // up to the first newline, leaving the rest for later ReadLine calls.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    portConfigured = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("WINTECS363 init err", ex);
            }
            Initing = false;
            return portConfigured;
        }


        public override void OpenCom()
        {
        }

        /// <summary>
        /// A port that is already open stays open after the write; otherwise the port is opened,
        /// written to and closed.
        /// </summary>
        public override void WriteCom()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Write("open\r\n");
                    return;
                }
                _SerialPort.Open();
                _SerialPort.Write("open\r\n");
                CloseCom();
            }
            else if (this.Init())
            {
                // Reached only when no port existed and Init built one; in this branch the port is
                // closed after the write every time.
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                _SerialPort.Write("open\r\n");
                CloseCom();
            }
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
            _SerialPort.Open();
            _SerialPort.Write(str, 0, str.Length);
            CloseCom();
        }
    }

}
