/*
 * Reads fixed-size frames from a weighing device over a System.IO.Ports serial port and passes
 * parsed weights to a callback. SetDevice builds and test-opens the port. GetWeightLoop then opens
 * it and attaches a DataReceived handler that calls Listener with an object whose weight property
 * holds up to five ASCII characters, or calls ErrorListener on failure. The public flags Initing,
 * Opening, Listening and Closing are shared between these calls and CloseCom, which waits for them
 * before closing the port. Write sends raw bytes and opens and closes the port itself if it is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Device.RensaTixDll
{
    public class RensaTix
    {
        /// <summary>
        /// Null until SetDevice creates it; GetWeightLoop and Write throw while it is null, and
        /// CloseCom skips the close.
        /// </summary>
        public SerialPort _SerialPort;
        private SerialDataReceivedEventHandler _DataReceivedHandler;

        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        private int _Delaytime = 0;
        /// <summary>
        /// Bytes read per DataReceived event and the frame length the parser scans. SetDevice also
        /// copies it into ReceivedBytesThreshold, so a later change affects when the event fires
        /// only after SetDevice runs again.
        /// </summary>
        private int _ReceivedBytes = 32;
        private int _PortTimeout = 5000;

        private Action<object> _Listener;
        private Action<Exception> _ErrorListener;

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
        /// A second call made while one is in progress returns at once. Otherwise it pumps messages
        /// with Application.DoEvents until SetDevice and the open step of GetWeightLoop finish. It
        /// then sets Closing so new DataReceived events return immediately, and waits for a running
        /// handler (Listening) before closing.
        /// </summary>
        public virtual void CloseCom()
        {
            if (Closing) return;
            while (Initing) Application.DoEvents();
            while (Opening) Application.DoEvents();
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening) Application.DoEvents();
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            Closing = false;
        }

        /// <summary>
        /// The handler attached by an earlier call is removed first, so each frame is reported
        /// once.
        /// </summary>
        public virtual void GetWeightLoop()
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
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
            // Runs on the port's event thread once ReceivedBytesThreshold bytes are buffered;
            // Listening stays true while it runs so CloseCom does not close the port mid-read.
            _DataReceivedHandler = delegate (object sender, SerialDataReceivedEventArgs args)
            {

                try
                {
                    if (Closing) return;
                    Listening = true;
                    byte[] buff = new byte[ReceivedBytes];
                    _SerialPort.Read(buff, 0, ReceivedBytes);
                    List<byte> data = buff.ToList();

                    var emptyNumber = data.Count(i => i == 0x20);
                    // A frame made entirely of 0x20 spaces counts as an error: with ReceivedBytes
                    // of 32, 32 spaces report an exception and then weight "0" to Listener.
                    var isError = emptyNumber == ReceivedBytes;
                    if (isError)
                    {
                        ErrorListener?.Invoke(new Exception($"空格数量:{emptyNumber}"));
                        var result = new { weight = "0" };
                        Listener?.Invoke(result);
                    }
                    else
                    {
                        var i0aIndex = data.FindIndex(i => i == 0x0A);
                        // A missing 0x0A, or one in the last byte, leaves no CR to check: the
                        // frame is dropped.
                        if (i0aIndex < 0 || i0aIndex + 1 >= data.Count) return;
                        var bufferLast = data[i0aIndex + 1];
                        // Only an LF directly followed by CR (13) is accepted, and the bytes after
                        // the CR are the weight. Example: LF at index 3 and CR at 4 give bytes 5
                        // to 9 as the string, which is shorter if fewer bytes remain. Any other
                        // byte after the LF reports nothing.
                        if (bufferLast == 13)
                        {
                            var buffCharArr = data.Skip(i0aIndex + 2).Take(5).ToArray();
                            var str = System.Text.Encoding.ASCII.GetString(buffCharArr);
                            var result = new { weight = str };
                            Listener?.Invoke(result);
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    ErrorListener?.Invoke(ex);
                }
                catch (Exception ex)
                {
                    ErrorListener?.Invoke(ex);
                }
                finally
                {
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            Initing = true;
            bool result = false;
            try
            {
                // A null or empty port name returns false and leaves the existing port untouched.
                if (!String.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    // Parity and stop bits are parsed by enum member name, such as "None" or
                    // "One", and baud rate and data bits by Convert.ToInt32. A bad value throws,
                    // goes to ErrorListener and leaves the result false.
                    _SerialPort = new SerialPort(port,
                                                   Convert.ToInt32(baudrate),
                                                   (Parity)Enum.Parse(typeof(Parity), parity),
                                                   Convert.ToInt32(databits),
                                                   (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // Opening and closing at once checks that the port can be opened. True is
                    // returned only if this succeeds, and the port is left closed for
                    // GetWeightLoop to open.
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

        public virtual void Write(byte[] content)
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened only for this write and closed again through CloseCom,
                // so this path waits on the same flags.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        public virtual void SetTimeout(int timeout)
        {
            // Only stored here; an existing port keeps its read and write timeouts until SetDevice
            // creates a new one.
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
