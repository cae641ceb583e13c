/*
 * Wraps one serial port connected to a weighing device. SetDevice builds the port and test-opens
 * it. GetWeightLoop opens it and attaches a DataReceived handler that turns each received line
 * into a weight string for Listener, and Write sends raw bytes. Errors from configuring, from
 * opening in GetWeightLoop and from reading go to ErrorListener rather than being thrown. The
 * public Initing, Opening, Listening and Closing flags let CloseCom wait, by pumping the Windows
 * Forms message loop, until setup, opening and any read in progress have finished before it closes
 * the port. SetDevice must succeed before GetWeightLoop or Write can be used.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Device.WINTECS363Dll
{
    public class WINTECS363
    {
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        /// <summary>
        /// Milliseconds the receive handler sleeps after parsing a line and before calling
        /// Listener; zero or less skips the sleep.
        /// </summary>
        private int _Delaytime = 0;
        /// <summary>
        /// Copied into ReceivedBytesThreshold only when SetDevice builds the port, so DataReceived
        /// fires once at least this many bytes are buffered; changing it later needs another
        /// SetDevice.
        /// </summary>
        private int _ReceivedBytes = 64;
        /// <summary>
        /// Read and write timeout in milliseconds, applied to the port only inside SetDevice;
        /// ReadLine in the handler throws TimeoutException after this long without a newline.
        /// </summary>
        private int _PortTimeout = 2000;

        public int Delaytime
        {
            get { return _Delaytime; }
            set { _Delaytime = value; }
        }

        public int ReceivedBytes
        {
            get { return _ReceivedBytes; }
            set { _ReceivedBytes = value; }
        }
        public SerialPort _SerialPort;
        private SerialDataReceivedEventHandler _DataReceivedHandler;
        private Action<object> _Listener;
        private Action<Exception> _ErrorListener;

        public Action<Exception> ErrorListener
        {
            get { return _ErrorListener; }
            set { _ErrorListener = value; }
        }
        public Action<object> Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }

        public int PortTimeout
        {
            get { return _PortTimeout; }
            set { _PortTimeout = value; }
        }

        /// <summary>
        /// Returns at once if a close is already running. Otherwise it waits for SetDevice and the
        /// open step of GetWeightLoop to finish. It then sets Closing so new handler calls return
        /// early, and waits for a running handler to clear Listening before it closes the port.
        /// </summary>
        public void CloseCom()
        {
            if (!Closing)
            {
                while (Initing)
                {
                    Application.DoEvents();
                }
                while (Opening)
                {
                    Application.DoEvents();
                }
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
        }
        public void GetWeightLoop()
        {
            if (_SerialPort == null)
            {
                throw new Exception("设备未初始化,请先调用SetDevice方法");
            }
            // Opening makes a concurrent CloseCom wait until the open attempt is over; a failed
            // open is only reported, and the handler is still attached below.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
            }
            catch (Exception ex)
            {
                if (ErrorListener != null)
                {
                    ErrorListener(ex);
                }
            }
            Opening = false;
            // The handler attached by an earlier call is removed first, so each line is reported once.
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            _DataReceivedHandler = new SerialDataReceivedEventHandler((sender, args) =>
            {
                string content = null;
                try
                {
                    // Events that arrive while CloseCom is running are dropped; the finally block
                    // still clears Listening.
                    if (Closing)
                    {
                        return;
                    }
                    Listening = true;
                    var weightFormat = _SerialPort.ReadLine();
                    // Takes six characters starting at index 5 as an invariant-culture number,
                    // multiplies by 1000 and converts to an integer; a line whose characters 5 to
                    // 10 are "12.345" gives the content "12345". A shorter line or non-numeric
                    // text throws into the general catch.
                    content = (Convert.ToInt32(Convert.ToDouble(weightFormat.Substring(5, 6), CultureInfo.InvariantCulture) * 1000)).ToString() ?? "";
                    if (Delaytime > 0) Thread.Sleep(Delaytime);
                    if (Listener != null)
                    {
                        Listener(new
                        {
                            Content = content,
                        });
                    }
                }
                catch (TimeoutException ex)
                {
                    if (ErrorListener != null)
                    {
                        ErrorListener(ex);
                    }
                    // Listening is cleared before CloseCom so that its wait loop does not spin on
                    // this handler's own flag.
                    Listening = false;
                    CloseCom();
                }
                catch (Exception exception)
                {
                    if (ErrorListener != null)
                    {
                        ErrorListener(exception);
                    }
                }
                finally
                {
                    Listening = false;
                }
            });
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            Initing = true;
            bool result = false;
            try
            {
                // A null or empty port leaves the current port untouched and returns false without
                // reporting an error.
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    // Parity and StopBits are parsed by enum name, such as "None" or "One"; a bad
                    // number or name throws into the catch, so result stays false.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // Opening and closing once checks that the port can be opened with these
                    // settings; the port is left closed for GetWeightLoop or Write to open.
                    _SerialPort.Open();
                    _SerialPort.Close();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                if (ErrorListener != null)
                {
                    ErrorListener(ex);
                }
            }
            finally
            {
                Initing = false;
            }
            return result;
        }

        public virtual void Write(byte[] content)
        {
            if (_SerialPort == null)
            {
                throw new Exception("设备未初始化,请先调用SetDevice方法");
            }
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened only for this write and closed again through CloseCom,
                // which skips the close if another close is already in progress.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        /// <summary>
        /// Only stores the value; an existing port keeps its timeouts until SetDevice creates a new
        /// one.
        /// </summary>
        public virtual void SetTimeout(int timeout)
        {
            PortTimeout = timeout;
        }

        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        public virtual void SetScaleZero()
        {

        }

        public virtual void SetScaleTare()
        {

        }

    }
}
