/*
 * Drives a scale over a serial port with fixed 13-byte command frames and turns its replies into
 * anonymous result objects. SetDevice must run first: it builds and opens the port, sends the
 * start sequence through ResetPort once, then closes the port, so later calls reopen it on demand.
 * GetWeightLoop starts a background task that repeatedly calls GetWeight, hands each result to
 * Listener and sleeps the configured interval. CloseCom cancels that task and closes the port.
 * Read and the DataReceived handler share the port under one lock, and Read passes checked frames
 * to ResolveData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Device.QuanotraOS2XDll
{
    public class QuanotraOS2XSend
    {
        /// <summary>
        /// 接收返回值的监听方法
        /// </summary>
        private Action<object> _Listener;

        /// <summary>
        /// Read again on every pass of the loop, so a listener set while the loop runs is used from
        /// the next reading on; it receives each GetWeight result, which can be null.
        /// </summary>
        public Action<object> Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }

        /// <summary>
        /// Replaced on every SetDevice call; while it is null, WeightThread throws, Read returns
        /// null, and tare and zero do nothing.
        /// </summary>
        private SerialPort _SerialPort = null;
        //初始化指令
        private byte[] initOrder = new byte[] { 0x3C, 0x44, 0x42, 0x3E, 0x09 };
        /// <summary>
        /// 切换指令
        /// </summary>
        private byte[] _ChangeOrder = new byte[] { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2c };
        /// <summary>
        /// 称重指令
        /// </summary>
        private byte[] _WeightOrder = new byte[] { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2D };
        //去皮指令
        private byte[] tareOrder = new byte[] { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x04, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2F };
        //置零指令
        private byte[] zeroOrder = new byte[] { 0xAB, 0x00, 0x00, 0x00, 0x00, 0x80, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2E };

        /// <summary>
        /// Pause in milliseconds between loop readings; SetDevice keeps it at 50 or above.
        /// </summary>
        private int _Interval = 50;

        /// <summary>
        /// Set by GetWeightLoop and nulled by CloseCom; Read checks it between byte reads, so a
        /// cancel can interrupt a frame in progress.
        /// </summary>
        private CancellationTokenSource cts = null;
        private Task task = null;

        /// <summary>
        /// Serializes Read and the DataReceived handler so frame bytes from two callers never
        /// interleave on the port.
        /// </summary>
        private object obj = new object();
        /// <summary>
        /// All arguments are strings. Baudrate, databits and interval are parsed as integers, and
        /// parity and stopbite are parsed as names of the Parity and StopBits enums, for example
        /// "None" and "One". Returns whether the port opened; any exception is traced and leaves
        /// the result as it stood at that point.
        /// </summary>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            bool portOpened = false;
            try
            {
                // Closes a port left by an earlier call, so the same port name can be opened by
                // the new instance.
                if (_SerialPort != null)
                {
                    if (_SerialPort.IsOpen)
                        _SerialPort.Close();
                }
                _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                _SerialPort.Open();
                portOpened = _SerialPort.IsOpen;
                _SerialPort.ReadTimeout = 1000;//毫秒
                // DataReceived fires only once at least 64 bytes are waiting, so it reacts to
                // input piling up rather than to each reply byte.
                _SerialPort.ReceivedBytesThreshold = 64;//判断端口是否有继续的数据
                _SerialPort.DataReceived += _SerialPort_DataReceived;
                // Sends the start sequence once during setup; the port is then closed and reopened
                // by later calls.
                ResetPort(_SerialPort);
                _SerialPort.Close();
                // A non-numeric interval falls back to 50 ms, and a lower value is raised to 50;
                // for example, "20" becomes 50.
                if (!int.TryParse(interval, out this._Interval))
                {
                    this._Interval = 50;
                }
                if (this._Interval < 50)
                {
                    this._Interval = 50;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SetDevice err", ex);
            }
            return portOpened;
        }

        private void _SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Any received data other than end of file resends the start sequence, between two
            // reads and with pending input dropped, as Read does when the stream is out of step.
            if (e.EventType == SerialData.Eof) return;
            var s = (SerialPort)sender;
            // Takes the same lock as Read, so a resend cannot fall between a weight request and
            // its reply.
            lock (obj)
            {
                ResetPort(s);
                s.DiscardInBuffer();
            }
        }
        /// <summary>
        /// Opens the port if needed, sends the init bytes, and waits 50 ms before sending the
        /// switch command and then a weight request. Read and the DataReceived handler discard
        /// pending input right after this call.
        /// </summary>
        private void ResetPort(SerialPort s)
        {
            if (!s.IsOpen) s.Open();
            s.Write(initOrder, 0, initOrder.Length);
            Thread.Sleep(50);
            s.Write(_ChangeOrder, 0, _ChangeOrder.Length);
            s.Write(_WeightOrder, 0, _WeightOrder.Length);
        }

        /// <summary>
        /// Cancelling only signals the running loop, which stops at its next token check; the task
        /// is not awaited before the port is closed.
        /// </summary>
        public virtual void CloseCom()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
        }
        /// <summary>
        /// Calls CloseCom first so an earlier loop is cancelled; that also closes the port, which
        /// WeightThread reopens.
        /// </summary>
        public virtual void GetWeightLoop()
        {
            CloseCom();//防止开始多次
            cts = new CancellationTokenSource();
            var token = cts.Token;
            // Because the token is passed to the Task, a cancel that arrives before the task
            // starts keeps WeightThread from running at all.
            task = new Task(() => WeightThread(token), token);
            task.Start();
        }
        /// <summary>
        /// Runs until cancelled, when ThrowIfCancellationRequested ends the task in the cancelled
        /// state. Throws at once if SetDevice was never called.
        /// </summary>
        private void WeightThread(CancellationToken token)
        {
            if (_SerialPort == null)
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            if (!_SerialPort.IsOpen)
                _SerialPort.Open();
            while (true)
            {
                token.ThrowIfCancellationRequested();
                // The listener gets null when Read found no usable frame, and the error object
                // when a read failed or timed out.
                Listener?.Invoke(GetWeight());
                Thread.Sleep(_Interval);
            }
        }

        /// <summary>
        /// Takes a single reading outside the loop and returns what Read returns, or null if Read
        /// throws.
        /// </summary>
        public object GetWeight()
        {
            try
            {
                return Read();
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetWeight err", ex);
                return null;
            }
        }
        //处理返回的数据
        private object ResolveData(List<byte> list)
        {
            //IsStable 第7自己01表示稳定，0表示不稳定
            int IsStable = Convert.ToInt32(list[13]);
            // Byte 14, the second payload byte, selects the mode. A value of 1 gives a net reading
            // with both values, 0 gives a gross reading with Ws "0", and any other value yields
            // null. The same value is returned as Percentage.
            int IsZeroOn = Convert.ToInt32(list[14]);
            // Tips: 1 << 0 = 1 => 0000 0001 => 稳定
            string Rdist = (list[13] & (1 << 0)) != 0 ? "1" : "0";
            // Bit 1 of byte 13 marks overload and overrides the mode, giving Msg "-1", Ws "0" and
            // Rdist "2". Otherwise bit 0 sets Rdist to "1" when stable and "0" when not.
            if ((list[13] & (1 << 1)) != 0)//超载
            {
                string msg = "-1";
                string ws = "0";
                Rdist = "2";
                string percentage = IsZeroOn.ToString();
                return new { Msg = msg, Ws = ws, Percentage = percentage, Rdist = Rdist, Des = "QuanotraOS2X" };
            }
            else
            {
                if (IsZeroOn == 1)//净重
                {
                    // A sign byte of 0x80 (128) prefixes "-", and any other value adds no sign.
                    // The next three bytes are a big-endian magnitude: 00 03 E8 becomes "0003E8",
                    // then "1000", or "-1000" when negative.
                    string MarkBit = Convert.ToInt32(list[17]) == 128 ? "-" : "";
                    string msg = StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20] });
                    msg = int.Parse(msg, System.Globalization.NumberStyles.HexNumber).ToString();
                    msg = MarkBit + msg;

                    // The second value uses the same layout at bytes 21 to 24, so a net reply
                    // needs at least 12 payload bytes; a shorter list throws, and Read turns that
                    // into the error object.
                    string nMarkBit = Convert.ToInt32(list[21]) == 128 ? "-" : "";
                    string ws = StringUtils.ByteArrayToHexString(new byte[] { list[22], list[23], list[24] });
                    ws = int.Parse(ws, System.Globalization.NumberStyles.HexNumber).ToString();
                    ws = nMarkBit + ws;

                    string Msg = msg;
                    string Ws = ws;
                    string Percentage = IsZeroOn.ToString();
                    return new { Msg = Msg, Ws = Ws, Percentage = Percentage, Rdist = Rdist, Des = "QuanotraOS2X" };
                }
                else if (IsZeroOn == 0)//毛重
                {
                    // Gross mode reads only bytes 17 to 20, so 8 payload bytes are enough.
                    string MarkBit = Convert.ToInt32(list[17]) == 128 ? "-" : "";
                    string msg = StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20] });
                    msg = int.Parse(msg, System.Globalization.NumberStyles.HexNumber).ToString();
                    msg = MarkBit + msg;

                    string ws = "0";
                    string Msg = msg;
                    string Ws = ws;
                    string Percentage = IsZeroOn.ToString();
                    return new { Msg = Msg, Ws = Ws, Percentage = Percentage, Rdist = Rdist, Des = "QuanotraOS2X" };
                }
                else
                    return null;
            }
        }
        /// <summary>
        ///发送称重指令，然后获得返回值，通过特定的格式进行截取
        /// </summary>
        /// <returns></returns>
        private object Read()
        {
            // Holding the lock keeps the DataReceived handler from resending start commands while
            // a frame is being read.
            lock (obj)
            {
                try
                {
                    if (_SerialPort != null)
                    {
                        if (!_SerialPort.IsOpen)
                            _SerialPort.Open();
                        _SerialPort.Write(_WeightOrder, 0, _WeightOrder.Length);
                        if (cts != null)
                        {
                            cts.Token.ThrowIfCancellationRequested();
                        }
                        // ReadByte blocks for up to the 1000 ms ReadTimeout; a timeout throws, and
                        // the catch below returns it as the error object.
                        var head = (byte)_SerialPort.ReadByte();
                        if (head == 0xAB)
                        {
                            var frameBytes = new List<byte>();
                            frameBytes.Add(head);
                            // The header checksum is the sum of bytes 0 to 11, kept modulo 256 by
                            // the byte type and compared with byte 12. For the weight command,
                            // 0xAB + 0x80 + 0x02 = 0x12D, which gives 0x2D.
                            byte sum = (byte)0xAB;
                            do
                            {
                                if (cts != null)
                                    cts.Token.ThrowIfCancellationRequested();
                                var tmp = (byte)_SerialPort.ReadByte();
                                sum += tmp;
                                frameBytes.Add(tmp);
                            }
                            while (frameBytes.Count < 12);
                            frameBytes.Add((byte)_SerialPort.ReadByte());
                            // A header whose checksum does not match falls through and returns
                            // null without resyncing.
                            if (sum == frameBytes[12])
                            {
                                // Bytes 10 and 11 give the payload length big-endian: 00 0C
                                // becomes "000C", which is 12, so the loop reads up to 13 header
                                // bytes + 12 payload bytes + 2 CRC bytes = 27 bytes.
                                var len = StringUtils.ByteArrayToHexString(new byte[] { frameBytes[10], frameBytes[11] });
                                var payloadLength = int.Parse(len, System.Globalization.NumberStyles.HexNumber);
                                do
                                {
                                    if (cts != null)
                                        cts.Token.ThrowIfCancellationRequested();
                                    frameBytes.Add((byte)_SerialPort.ReadByte());
                                }
                                while (frameBytes.Count < 15 + payloadLength);

                                // The CRC covers only the payload, and refin makes the computed
                                // value compare high byte first against the two trailing bytes. A
                                // mismatch closes the port, and the next Read reopens it.
                                if (!StringUtils.Crc16check(frameBytes.Skip(13).Take(payloadLength).ToArray(), new byte[] { frameBytes[13 + payloadLength], frameBytes[14 + payloadLength] }, true))
                                {
                                    _SerialPort.Close();
                                    return new { Msg = -1, Ws = 0, Percentage = 0, Rdist = 2, Des = "QuanotraOS2X" };
                                }
                                return ResolveData(frameBytes.ToList());
                            }
                        }
                        else
                        {
                            // A wrong first byte resends the start sequence, drops buffered input
                            // and returns null; the next call starts with a fresh request.
                            ResetPort(_SerialPort);
                            _SerialPort.DiscardInBuffer();
                        }
                    }
                }
                catch (Exception)
                {
                    // Every exception, including a cancellation thrown above, comes back as this
                    // object rather than propagating. Its members are numbers where ResolveData
                    // returns strings, so Listener code must accept both.
                    return new { Msg = -1, Ws = 0, Percentage = 0, Rdist = 2, Des = "QuanotraOS2X" };
                }
                return null;
            }
        }
        /// <summary>
        /// Sends the tare command. If the port is closed, it is opened just for this write and
        /// closed again; with no port set, nothing happens.
        /// </summary>
        public void SetScaleTare()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Write(tareOrder, 0, tareOrder.Length);
                }
                else
                {
                    _SerialPort.Open();
                    _SerialPort.Write(tareOrder, 0, tareOrder.Length);
                    _SerialPort.Close();
                }
            }
        }
        /// <summary>
        /// Uses the same open, write and close handling as SetScaleTare, but with the zero command.
        /// </summary>
        public void SetScaleZero()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Write(zeroOrder, 0, zeroOrder.Length);
                }
                else
                {
                    _SerialPort.Open();
                    _SerialPort.Write(zeroOrder, 0, zeroOrder.Length);
                    _SerialPort.Close();
                }
            }
        }
        private delegate void handleShowWeight(byte[] bytes_weight);
    }
}
