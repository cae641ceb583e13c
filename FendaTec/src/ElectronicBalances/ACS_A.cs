/*
 * Reads weights as text lines from a serial balance and passes each new line to Listener.
 * GetWeightLoop calls Init to build the static port from the device settings, opens it and
 * attaches a DataReceived handler. WriteCom(byte[]) sends raw bytes, and opens the port just for
 * that write if it was closed. The Closing, Listening, Initing and Opening flags let CloseCom wait
 * until setup and any read in progress have finished before it closes the port.
 */
using log4net;
using System;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;
using FendaTec.Config;
using FendaTec.Core.Abstract;
using FendaTec.Entity;
using FendaTec.ElectronicBalances;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    class ACS_A : ElectronicBalanceBlz
    {
        private ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only while CloseCom runs. The handler returns at once while it is true, and a second
        /// CloseCom call made during it returns without waiting.
        /// </summary>
        public bool Closing;
        /// <summary>
        /// True while the handler is inside a read; CloseCom waits on it so the port is not closed
        /// in the middle of a read.
        /// </summary>
        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Static, so every ACS_A instance shares one port and each Init call replaces it.
        /// </summary>
        public static SerialPort _SerialPort;

        public override void CloseCom()
        {
            if (Closing)
            {
                return;
            }
            // Application.DoEvents keeps the window message loop running while this waits for Init
            // and the open step in GetWeightLoop to clear their flags.
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }
            // Closing is raised before the Listening wait so that new DataReceived calls return
            // early instead of starting another read.
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    Application.DoEvents();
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

                logger.Info("case ACS_A");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }

                }
                catch (Exception ex)
                {
                    logger.Error("ACS_A open err", ex);
                }

                Opening = false;

                // The handler is attached to the port object Init just created; sBuffer belongs to
                // this GetWeightLoop call and holds the last line seen.
                _SerialPort.DataReceived += (object sender, SerialDataReceivedEventArgs args) =>
                {

                    try
                    {
                        if (Closing)
                        {
                            return;
                        }
                        Listening = true;
                        // ReadLine blocks until a newline arrives or the 2000 ms ReadTimeout runs
                        // out, which throws TimeoutException.
                        string s = _SerialPort.ReadLine();
                        // Only a line that differs from the previous one is logged and forwarded,
                        // so a balance repeating the same reading raises Listener once.
                        if (!sBuffer.Equals(s))
                        {
                            logger.Info("s(SerialPort.ReadLine ) =>" + s);
                            sBuffer = s;

                            Listener?.Invoke(s.Replace("\r", "").Replace("\n", ""));

                        }
                    }
                    catch (TimeoutException e)
                    {
                        // Listening is cleared before CloseCom because CloseCom spins until it is
                        // false, and this handler would otherwise wait on itself.
                        Listening = false;
                        CloseCom();
                    }
                    catch (Exception e)
                    {
                        logger.Error("case ACS_A", e);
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
            bool b = false;
            try
            {
                var s3 = device.port;
                if (!string.IsNullOrEmpty(s3))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                    _SerialPort = new SerialPort(s3, Convert.ToInt32(device.baudrate),
                        (Parity)Enum.Parse(typeof(Parity), device.parity),
                        Convert.ToInt32(device.databits),
                        (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));

                    _SerialPort.ReadTimeout = 2000;
                    _SerialPort.WriteTimeout = 2000;
                    _SerialPort.ReceivedBytesThreshold = 22;
                    b = true;
                }
            }
            catch (Exception e)
            {
                logger.Error("ACS_A init err", e);
            }
            Initing = false;
            return b;
        }

        public override void OpenCom()
        {

        }

        public override void WriteCom()
        {

        }

        public override void WriteCom(byte[] str)
        {
            if (_SerialPort == null)
            {
                // The port is built on demand; if Init cannot build it, the next check returns
                // without writing.
                this.Init();
            }
            if (_SerialPort == null)
            {
                return;
            }
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(str, 0, str.Length);
            }
            else
            {
                _SerialPort.Open();
                _SerialPort.Write(str, 0, str.Length);
                // A port opened only for this write is closed again afterwards.
                CloseCom();
            }
        }
    }
}
