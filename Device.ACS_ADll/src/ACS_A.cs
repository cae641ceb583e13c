/*
 * Wraps a SerialPort for a serial device. SetDevice builds the port from string settings and
 * test-opens it. GetWeightLoop opens the port and subscribes a DataReceived handler that reads one
 * line per event and passes it to Listener. The public flags Initing, Opening, Listening and
 * Closing are shared between these paths. CloseCom waits on them so the port is not closed in the
 * middle of a setup, open or read. Call SetDevice first, because GetWeightLoop and Write throw
 * while no port exists; most other failures go to ErrorListener instead of being thrown.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Device.ACS_ADll
{
    public class ACS_A
    {
        /// <summary>
        /// CloseCom spins on Initing, Opening and Listening, and the receive handler returns early
        /// while Closing is set, so these flags must be reset on every exit path, as the finally
        /// blocks do.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        public SerialPort _SerialPort;
        private SerialDataReceivedEventHandler _DataReceivedHandler;
        private Action<object> _Listener;
        private Action<Exception> _ErrorListener;
        /// <summary>
        /// Copied into ReceivedBytesThreshold only inside SetDevice, so a new value affects only
        /// ports created afterwards.
        /// </summary>
        private int _ReceivedBytes = 22;
        /// <summary>
        /// Applied to ReadTimeout and WriteTimeout inside SetDevice; SetTimeout changes only this
        /// value and leaves an existing port as it was.
        /// </summary>
        private int _PortTimeout = 2000;
        /// <summary>
        /// Milliseconds the receive handler sleeps after reading a line and before calling
        /// Listener; 0 or a negative value skips the sleep.
        /// </summary>
        private int _Delaytime = 0;
        public int Delaytime
        {
            get { return _Delaytime; }
            set { _Delaytime = value; }
        }
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }
        public Action<object> Listener { get => _Listener; set => _Listener = value; }

        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }
        /// <summary>
        /// Returns at once if a close is already running, and otherwise waits for SetDevice and any
        /// open to finish, pumping the Windows Forms message queue so a UI-thread caller keeps
        /// processing messages. It then sets Closing so new receive events return early, waits for
        /// a running read to end, and closes the port if it is open.
        /// </summary>
        public virtual void CloseCom()
        {
            if (Closing)
            {
                return;
            }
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

        /// <summary>
        /// Opens the port if needed and subscribes a reading handler. The handler of an earlier
        /// call is removed first, so each reading is delivered once.
        /// </summary>
        public virtual void GetWeightLoop()
        {
            if (_SerialPort == null)
            {
                throw new Exception("设备未初始化,请先调用SetDevice方法");
            }
            // Opening stays true during Open so CloseCom waits for it; an open failure is reported
            // and the handler is still subscribed below.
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
                ErrorListener?.Invoke(ex);
            }
            finally
            {
                Opening = false;
            }
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            _DataReceivedHandler = delegate (object sender, SerialDataReceivedEventArgs args)
            {
                try
                {
                    if (Closing)
                    {
                        return;
                    }
                    Listening = true;
                    // ReadLine blocks until the port's NewLine arrives or ReadTimeout passes; a
                    // timeout goes to the branch below that closes the port.
                    string text = _SerialPort.ReadLine();
                    if (Delaytime > 0)
                    {
                        Thread.Sleep(Delaytime);
                    }
                    // A line read as "12.50 kg\r" is delivered as an object whose weight is "12.50
                    // kg".
                    Listener?.Invoke(new { weight = text.Replace("\r", "").Replace("\n", "") });
                }
                catch (TimeoutException ex2)
                {
                    ErrorListener?.Invoke(ex2);
                    // Must be cleared before CloseCom, which would otherwise wait forever on the
                    // Listening flag this same handler set.
                    Listening = false;
                    CloseCom();
                }
                catch (Exception ex3)
                {
                    ErrorListener?.Invoke(ex3);
                }
                finally
                {
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// Baudrate and databits go through Convert.ToInt32, and parity and stopbite are parsed as
        /// enum names such as "None" or "One". Any parse or port error is reported to ErrorListener
        /// and gives false, and an empty port name gives false without touching the current port.
        /// The Open and Close pair checks that the port can be opened and leaves it closed.
        /// </summary>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            bool result = false;
            Initing = true;
            try
            {
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    _SerialPort.Open();
                    _SerialPort.Close();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ErrorListener?.Invoke(ex);
            }
            finally
            {
                Initing = false;
            }
            return result;
        }

        /// <summary>
        /// If the port is already open the bytes are written directly; otherwise it is opened,
        /// written and closed through CloseCom, so a closed port ends closed again.
        /// </summary>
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
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }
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
