/*
 * Reads weight frames from a serial scale and hands each parsed weight to callbacks. LORBETRO
 * keeps one SerialPort. SetDevice builds and probes it, GetWeightLoop opens it and attaches a
 * DataReceived handler, and CloseCom waits for busy work to finish before closing it. The public
 * flags Initing, Opening, Listening and Closing are shared between these calls and the handler, so
 * closing does not cut into setup or a read in progress. LORBETROReceive holds port settings and
 * parses the same frame from whichever port raised the event, returning the weight instead of
 * invoking a callback.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Linq;

namespace Device.LORBETRODll
{
    /// <summary>
    /// Weights reach Listener as an anonymous object with a TxWeight string. That call runs inside
    /// the port's DataReceived handler, not on the caller's thread. Most errors go to ErrorListener
    /// rather than being thrown.
    /// </summary>
    public class LORBETRO
    {
        #region 字段

        /// <summary>
        /// CloseCom spins until Initing and Opening are false. It then sets Closing so the receive
        /// handler drops incoming data, and waits for Listening to clear before closing the port.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        /// <summary>
        /// Replaced by each SetDevice call that has a non-empty port name, and null until then.
        /// </summary>
        public SerialPort _SerialPort;
        private int _Delaytime = 0;
        /// <summary>
        /// Used both as the read length and as the port's receive threshold. A frame needs 19 bytes
        /// from its start byte, so with the default 64 a start byte after index 45 puts the second
        /// carriage-return check outside the buffer.
        /// </summary>
        private int _ReceivedBytes = 64;
        private Action<object> _Listener = null;
        private Action<Exception> _ErrorListener = null;
        /// <summary>
        /// Kept so that a later GetWeightLoop call can unsubscribe the previous lambda.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler = null;

        public int Delaytime { get => _Delaytime; set => _Delaytime = value; }
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }
        public Action<object> Listener { get => _Listener; set => _Listener = value; }
        /// <summary>
        /// PortTimeout and ReceivedBytes are copied into the port only by SetDevice. Changing them
        /// later reaches the timeouts and threshold only after another SetDevice call.
        /// </summary>
        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }
        public bool SendProtocolOrder { get => _SendProtocolOrder; set => _SendProtocolOrder = value; }

        private int _PortTimeout = 5000;
        private bool _SendProtocolOrder = false;

        #endregion 字段

        #region 方法

        /// <summary>
        /// Returns at once if another close is already running. Application.DoEvents keeps the
        /// message loop pumping during the waits, so a call from the UI thread does not freeze the
        /// window.
        /// </summary>
        public void CloseCom()
        {
            if (Closing) return;
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }
            // Set before waiting on Listening, so new DataReceived events return early and the
            // wait can end.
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
        /// Needs SetDevice first. It does not loop itself: each frame is handled when the port
        /// raises DataReceived after this subscription.
        /// </summary>
        public void GetWeightLoop()
        {
            if (_SerialPort == null)
            {
                ErrorListener?.Invoke(new Exception("设备未初始化,请先调用SetDevice方法"));
                return;
            }

            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                // Sends the same four-byte command as SetDevice, but only when SendProtocolOrder
                // is set.
                if (SendProtocolOrder)
                {
                    byte[] cmd = { 0x02, 0x43, 0x03, 0x0d };
                    _SerialPort.Write(cmd, 0, cmd.Length);
                }
            }
            catch (Exception ex)
            {
                ErrorListener?.Invoke(ex);
            }
            Opening = false;
            // The previous handler is removed first, so calling this again does not report frames
            // twice.
            if (_DataReceivedHandler != null)
            {
                _SerialPort.DataReceived -= _DataReceivedHandler;
            }
            _DataReceivedHandler = (object sender, SerialDataReceivedEventArgs args) =>
            {
                try
                {
                    if (Closing)
                    {
                        return;
                    }
                    Listening = true;
                    // Read may return fewer bytes than requested, which leaves zeros at the end of
                    // the fresh buffer.
                    byte[] WeightByte = new byte[ReceivedBytes];
                    _SerialPort.Read(WeightByte, 0, ReceivedBytes);
                    // A frame begins at the first 0x02 byte and is accepted only when the bytes 11
                    // and 18 places after it are 13. For example, with 0x02 at index 5, indices 16
                    // and 23 are checked and bytes 5 to 23 form the frame.
                    var fi = WeightByte.ToList().FindIndex(i => i == 0x02);
                    if (fi == -1) return;
                    if (WeightByte[fi + 11] == 13 && WeightByte[fi + 18] == 13)
                    {
                        var receive = WeightByte.ToList().Skip(fi).Take(19).ToList();
                        try
                        {
                            // The six bytes after the start byte are the weight text.
                            // Convert.ToInt32 drops leading zeros, so "001234" becomes "1234", and
                            // non-numeric text throws and goes to ErrorListener.
                            var weight = Encoding.Default.GetString(receive.Skip(1).Take(6).ToArray());
                            weight = Convert.ToInt32(weight).ToString() ?? "";
                            // Delaytime blocks the event thread before each report, which also
                            // delays handling of the next buffered data.
                            if (Delaytime > 0) Thread.Sleep(Delaytime);
                            Listener?.Invoke(new { TxWeight = weight });
                        }
                        catch (Exception ex)
                        {
                            ErrorListener?.Invoke(ex);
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
                    // Cleared even after an error, so CloseCom's wait on Listening can end.
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// Returns true only when the port is created, opened, sent the command and closed without
        /// an exception. An empty port name returns false and leaves the existing port alone.
        /// Parity and stop bits must be enum names such as "None" or "One", and baud rate and data
        /// bits must be integer strings.
        /// </summary>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            Initing = true;
            bool rst = false;
            try
            {
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    // DataReceived is raised once this many bytes are buffered.
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    _SerialPort.Open();
                    byte[] cmd = { 0x02, 0x43, 0x03, 0x0d };
                    _SerialPort.Write(cmd, 0, cmd.Length);
                    // Leaves the port closed; GetWeightLoop or Write opens it again.
                    _SerialPort.Close();
                    rst = true;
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
            return rst;
        }

        /// <summary>
        /// Throws when SetDevice has not yet created a port. A closed port is opened for this
        /// single write and then closed through CloseCom, which first waits on the busy flags.
        /// </summary>
        public virtual void Write(byte[] content)
        {
            if (_SerialPort == null)
                throw new Exception("设备未初始化,请先调用SetDevice方法");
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

        #endregion 方法
    }

    /// <summary>
    /// Setters are internal, so only this assembly can change the values. Defaults match LORBETRO's
    /// command bytes, 64-byte buffer and 5000 ms timeouts. The tare and zero commands start as
    /// null.
    /// </summary>
    public class LORBETROReceive
    {
        private byte[] initOrder = new byte[] { 2, 67, 3, 13 };
        private int receiveBufferSize = 64;
        private byte[] tareOrder = null;
        private byte[] zeroOrder = null;
        private int readTimeOut = 5000;
        private int writeTimeOut = 5000;

        public int GetReadTimeOut()
        {
            return this.readTimeOut;
        }

        internal void SetReadTimeOut(int value)
        {
            this.readTimeOut = value;
        }

        public int GetWriteTimeOut()
        {
            return this.writeTimeOut;
        }

        internal void SetWriteTimeOut(int value)
        {
            this.writeTimeOut = value;
        }

        public byte[] GetInitOrder()
        {
            return this.initOrder;
        }

        internal void SetInitOrder(byte[] value)
        {
            this.initOrder = value;
        }

        public int GetReceiveBufferSize()
        {
            return this.receiveBufferSize;
        }

        internal void SetReceiveBufferSize(int value)
        {
            this.receiveBufferSize = value;
        }

        public byte[] GetTareOrder()
        {
            return this.tareOrder;
        }

        internal void SetTareOrder(byte[] value)
        {
            this.tareOrder = value;
        }

        public byte[] GetZeroOrder()
        {
            return this.zeroOrder;
        }

        internal void SetZeroOrder(byte[] value)
        {
            this.zeroOrder = value;
        }

        /// <summary>
        /// Parses the same 19-byte frame as LORBETRO and returns null when there is no start byte
        /// or the carriage return checks fail.
        /// </summary>
        public object DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            // The sender must be a SerialPort. Unlike LORBETRO, nothing here catches exceptions,
            // so a failed read, a frame that runs past the buffer or non-numeric weight text
            // throws to the caller.
            SerialPort currentSerialPortObj = (SerialPort)sender;
            byte[] WeightByte = new byte[receiveBufferSize];
            currentSerialPortObj.Read(WeightByte, 0, receiveBufferSize);
            var fi = WeightByte.ToList().FindIndex(i => i == 0x02);
            if (fi == -1) return null;
            if (WeightByte[fi + 11] == 13 && WeightByte[fi + 18] == 13)
            {
                var receive = WeightByte.ToList().Skip(fi).Take(19).ToList();
                var weight = Encoding.Default.GetString(receive.Skip(1).Take(6).ToArray());
                weight = Convert.ToInt32(weight).ToString() ?? "";
                // Reports the weight under NetWeight with a fixed DeviceType, where LORBETRO uses
                // TxWeight.
                return new { NetWeight = weight, DeviceType = "LORBETRO" };
            }
            else
                return null;
        }
    }
}
