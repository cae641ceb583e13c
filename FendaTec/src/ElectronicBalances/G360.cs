/*
 * Reads weights from a serial balance and hands each new value to the inherited Listener callback
 * as a string of thousandths. GetWeightLoop calls Init to build the shared static port from the
 * inherited device settings, opens the port and subscribes a DataReceived handler that parses each
 * burst. CloseCom waits for the Initing, Opening and Listening flags to clear before closing, and
 * raises Closing so a handler run that starts afterwards returns at once. WriteCom(byte[]) sends
 * raw bytes, reusing an open port or opening one just for that write.
 */
using log4net;
using Newtonsoft.Json;
using System;

using System.IO.Ports;
using System.Linq;
using System.Reflection;

using FendaTec.Core.Abstract;



namespace FendaTec.ElectronicBalances
{
    internal class G360 : ElectronicBalanceBlz
    {
        /// <summary>
        /// Set only while CloseCom runs. The DataReceived handler checks it first and does nothing
        /// while it is true, and a second CloseCom call returns immediately.
        /// </summary>
        public bool Closing;

        /// <summary>
        /// True while the DataReceived handler is reading and parsing; CloseCom will not close the
        /// port until it drops back to false.
        /// </summary>
        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Static, so every G360 instance shares one port. Init replaces it and CloseCom closes it
        /// for all of them.
        /// </summary>
        public static SerialPort _SerialPort;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void CloseCom()
        {
            if (Closing)
            {
                return;
            }
            // Pumping window messages with DoEvents lets UI-thread work continue while Init or the
            // open step in GetWeightLoop finishes, so the port is not closed while it is being
            // replaced or opened.
            while (Initing)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            while (Opening)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // Raised before waiting on Listening, so no new handler run can start parsing while
            // the port is being closed.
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
            // Nothing is opened or subscribed when Init returns false, for example when the device
            // has no port name.
            if (Init())
            {
                Opening = true;
                // sBuffer holds the last raw 40-character block and sscache the last reported
                // weight. Both live in the handler's closure, so each GetWeightLoop call starts
                // them empty.
                string sBuffer = "";
                string sscache = "";
                logger.Info("case G360");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("G360 open err", ex);
                }
                // Opening is cleared even when Open failed, and the handler is still attached; a
                // closed port raises no DataReceived events.
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        byte[] sData = new byte[40];
                        // The 150 ms pause lets more of the reading arrive before the 40-byte
                        // read. DiscardInBuffer then drops whatever is left, so the next event
                        // starts from fresh data.
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(sData, 0, 40);
                        _SerialPort.DiscardInBuffer();
                        string s = System.Text.Encoding.Default.GetString(sData);
                        // An identical raw block is skipped without parsing or logging.
                        if (!sBuffer.Equals(s))
                        {
                            sBuffer = s;
                            logger.Info(s);
                            int xIndex = s.IndexOf("=");
                            // Takes the 7 characters after '=' and reverses them, treating the
                            // field as sent in reverse order: "5.12300" becomes "00321.5". If
                            // there is no '=', IndexOf gives -1 and the slice starts at index 0.
                            string ss = new string(s.Substring(xIndex + 1, 7).ToCharArray().Reverse().ToArray());
                            // The value is scaled by 1000 and rounded to an int, so "00321.5" is
                            // reported as "321500". A non-numeric field throws, and the outer
                            // catch logs it.
                            ss = Convert.ToInt32(Convert.ToDouble(ss) * 1000).ToString() ?? "";
                            // Only changes are passed on, so the same weight arriving in a
                            // different raw block is not reported twice.
                            if (!ss.Equals(sscache))
                            {
                                sscache = ss;
                                try
                                {
                                    logger.Info("invoke sss =>>" + ss);
                                    Listener?.Invoke(ss);
                                }
                                catch (Exception e)
                                {
                                    logger.Error("G360 err", e);
                                }
                            }
                        }
                    }
                    catch (TimeoutException)
                    {

                    }
                    catch (Exception ex)
                    {
                        logger.Error("case G360", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


        /// <summary>
        /// Builds a new port from the device's port name, baud rate, parity, data bits and stop
        /// bits, with parity and stop bits parsed by enum name or number. Returns false when the
        /// port name is empty or any value fails to convert.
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

                    // An earlier port that is still open is closed first so the new object can use
                    // the same port name.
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
                    // DataReceived is raised once 64 bytes are waiting, although the handler reads
                    // only 40 of them.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    portConfigured = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("G360 init err", ex);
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
            // If Init fails, the port stays null and the write is skipped.
            if (_SerialPort == null) Init();
            if (_SerialPort == null) return;
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(str, 0, str.Length);
                return;
            }
            // A closed port is opened only for this write and closed again through CloseCom, which
            // also waits on the status flags.
            _SerialPort.Open();
            _SerialPort.Write(str, 0, str.Length);
            CloseCom();
        }
    }

}
