/*
 * Drives a scale over a System.IO.Ports serial port. SetDevice builds and configures the port and
 * sends a start command once. GetWeightLoop opens the port and attaches a DataReceived handler
 * that decodes weight frames and passes Listener an anonymous object with res, res2, err, state
 * and _Name fields. Write sends the tare and zero commands. The flags Initing, Opening, Closing,
 * Listening and Receiveing are shared between these methods and the serial event thread, and
 * CloseCom pumps window messages until the others clear before it closes. GetWeightLoop and Write
 * throw until SetDevice has created the port, and most other errors go to ErrorListener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Device.QuanotraOS2XDll
{
    /// <summary>
    /// AClassOS2X可调用类
    /// </summary>
    public class QuanotraOS2X
    {
        private Action<Object> _Listener;

        //一些状态标识
        /// <summary>
        /// 正在关闭
        /// </summary>
        public bool Closing = false;
        /// <summary>
        /// 正在监听
        /// </summary>
        public bool Listening = false;
        /// <summary>
        /// 正在初始化
        /// </summary>
        public bool Initing = false;
        /// <summary>
        /// 正在打开
        /// </summary>
        public bool Opening = false;
        /// <summary>
        /// 正在接收
        /// </summary>
        public bool Receiveing = false;

        /// <summary>
        /// 串口
        /// </summary>
        public SerialPort _SerialPort;

        /// <summary>
        /// Kept so the handler attached by GetWeightLoop can be removed before another one is
        /// attached, or before SetDevice disposes the port.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler;

        /// <summary>
        /// 回调
        /// </summary>
        public Action<Object> Listener { get { return _Listener; } set { _Listener = value; } }

        private Action<Exception> _ErrorListener;

        /// <summary>
        /// 异常回调
        /// </summary>
        public Action<Exception> ErrorListener { get { return _ErrorListener; } set { _ErrorListener = value; } }

        private int _Delaytime = 0;

        /// <summary>
        /// 响应延迟时间
        /// </summary>
        public int Delaytime { get { return _Delaytime; } set { _Delaytime = value; } }

        /// <summary>
        /// Copied to ReceivedBytesThreshold in SetDevice, so DataReceived is raised only once at
        /// least this many bytes are waiting; the handler then reads a 64-byte block.
        /// </summary>
        private int _ReceivedBytes = 64;
        /// <summary>
        /// 缓冲区数据量
        /// </summary>
        public int ReceivedBytes { get { return _ReceivedBytes; } set { _ReceivedBytes = value; } }

        /// <summary>
        /// Used as both the read and the write timeout of the port that SetDevice creates, so a
        /// later change takes effect only at the next SetDevice. A read timeout inside the handler
        /// reaches ErrorListener as a TimeoutException.
        /// </summary>
        private int _PortTimeout = 5000;
        /// <summary>
        /// 超时时间
        /// </summary>
        public int PortTimeout { get { return _PortTimeout; } set { _PortTimeout = value; } }

        /// <summary>
        /// When true, GetWeightLoop writes the same five start bytes as SetDevice right after
        /// opening the port.
        /// </summary>
        private bool _SendProtocolOrder = false;
        /// <summary>
        /// 是否发送设置数据上传协议命令
        /// </summary>
        public bool SendProtocolOrder { get { return _SendProtocolOrder; } set { _SendProtocolOrder = value; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuanotraOS2X()
        {
            // Every instance sends Trace output to djlog.txt beside the executable, creating the
            // file empty if it is missing; AutoFlush writes each trace line at once.
            string s = System.IO.Path.Combine(Application.StartupPath, "djlog.txt");
            if (!System.IO.File.Exists(s))
            {
                System.IO.File.Create(s).Dispose();
            }
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new TextWriterTraceListener(s));
        }


        /// <summary>
        /// 关闭串口
        /// </summary>
        public virtual void CloseCom()
        {
            // A re-entrant call, which the DoEvents loops below make possible, returns at once
            // instead of closing twice.
            if (Closing)
            {
                return;
            }
            // Waits, while still handling window messages, until SetDevice and the open step of
            // GetWeightLoop have finished, so the port is not closed under them.
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }

            // Closing makes the data handler return before reading, and waiting for Listening to
            // clear lets a read already under way finish before Close.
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

            // Clearing Receiveing lets GetWeightLoop run again; it removes the handler it attached
            // before and attaches a single new one.
            Receiveing = false;
            Closing = false;
        }

        /// <summary>
        /// 轮询取重
        /// </summary>
        public virtual void GetWeightLoop()
        {
            Trace.WriteLine($"Receiveing:{Receiveing} + SendProtocolOrder{SendProtocolOrder} + IsOpen:{_SerialPort?.IsOpen}");
            if (_SerialPort == null)
                throw new Exception("设备未初始化,请先调用SetDevice方法");
            // Receiveing stays true after a successful call, so repeated calls attach no second
            // handler until CloseCom or SetDevice clears it.
            if (Receiveing)
                return;
            // Opening makes CloseCom wait until the port is open and the optional command is sent.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                if (SendProtocolOrder)
                {
                    var buffer = new byte[] { 0x3C, 0x44, 0x42, 0x3E, 0x09 };
                    _SerialPort.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception e)
            {
                // An open or write failure is reported; when the port could not be opened the
                // method stops without attaching the handler or setting Receiveing.
                ErrorListener?.Invoke(e);
                if (!_SerialPort.IsOpen)
                    return;
            }
            finally
            {
                Opening = false;
            }

            Receiveing = true;
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            // Runs on the serial port's event thread for each DataReceived event.
            _DataReceivedHandler = (sender, args) =>
            {
                try
                {
                    if (Closing)
                    {
                        return;
                    }
                    // Listening marks a read in progress for CloseCom, and the finally block
                    // clears it on every path.
                    Listening = true;
                    byte[] bytes = new byte[64];
                    _SerialPort.Read(bytes, 0, 64);
                    var ary = bytes.ToList();
                    // A frame is taken as the bytes from the first 0xAB up to, but not including,
                    // the next 0xAB; a block without two such bytes is dropped.
                    var r1 = ary.FindIndex(i => i == 0xAB);
                    if (r1 == -1)
                        return;
                    var r2 = ary.FindIndex(r1 + 1, i => i == 0xAB);
                    if (r2 == -1)
                        return;
                    var str = Encoding.Default.GetString(bytes);
                    List<byte> res = bytes.ToList().Skip(r1).Take(r2 - r1).ToList();
                    // Byte 5 equal to 0x83 marks a weight frame, with the status in byte 13 and
                    // the accuracy in byte 14; other frames are ignored.
                    if (res[5] == 0x83)
                    {
                        try
                        {
                            int status = Convert.ToInt32(res[13]);
                            int accuracy = Convert.ToInt32(res[14]);
                            // Bit 0 of the status gives state "1", otherwise "0".
                            string state = (status & 0x01) == 0x01 ? "1" : "0";
                            // Bit 1 set reports an out-of-range reading as sign "0", value "0" and
                            // state "2", and no weight is decoded.
                            if (((status & 0x02) >> 1) == 0x01)
                            {
                                string sign = "0";
                                string value = "0";
                                state = "2";

                                string uuw_accuracy = accuracy.ToString();

                                Listener?.Invoke(new { res = sign, res2 = value, err = uuw_accuracy, state = state, _Name = "QuanotraOS2X" });
                                return;
                            }

                            if (accuracy == 1)
                            {
                                // Byte 17 equal to 0x80 gives a minus sign, and bytes 18 to 20 are
                                // a big-endian magnitude: 00 01 F4 becomes "0001F4" and then
                                // "500", or "-500" when the sign byte is set.
                                var signNet = Convert.ToInt32(res[17]) == 0x80 ? "-" : "";
                                var hexNetW = ByteArrayToHexString(new byte[] { res[18], res[19], res[20], });
                                var netWeight = int.Parse(hexNetW, System.Globalization.NumberStyles.HexNumber).ToString();
                                netWeight = signNet + netWeight;

                                // Tare uses the same layout, with the sign at byte 21 and the
                                // magnitude at bytes 22 to 24.
                                var signTare = Convert.ToInt32(res[21]) == 0x80 ? "-" : "";
                                var hexTare = ByteArrayToHexString(new byte[] { res[22], res[23], res[24], });
                                var tare = int.Parse(hexTare, System.Globalization.NumberStyles.HexNumber).ToString();
                                tare = signTare + tare;

                                var res2 = netWeight;
                                var err = accuracy.ToString();
                                // res carries the net weight, res2 the tare and err the accuracy
                                // as text.
                                Listener?.Invoke(new { res = res2, res2 = tare, err = err, state = state, _Name = "QuanotraOS2X" });
                            }
                            else if (accuracy == 0)
                            {
                                //因为这个型号的稳定性只会是0,所以直接用4字节做结果
                                var signNet = Convert.ToInt32(res[17]) == 0x80 ? "-" : "";
                                // Only the net weight is decoded here, and res2 is fixed to "0".
                                // An accuracy other than 0 or 1 sends nothing to Listener.
                                var hexNetW = ByteArrayToHexString(new byte[] { res[18], res[19], res[20], });
                                var netWeight = int.Parse(hexNetW, System.Globalization.NumberStyles.HexNumber).ToString();
                                netWeight = signNet + netWeight;

                                var res2 = "0";
                                var result = netWeight;
                                var err = accuracy.ToString();
                                Listener?.Invoke(new { res = result, res2 = res2, err = err, state = state, _Name = "QuanotraOS2X" });
                            }
                        }
                        catch (Exception e)
                        {
                            ErrorListener?.Invoke(e);
                        }
                    }
                }
                catch (TimeoutException te)
                {
                    ErrorListener?.Invoke(te);
                }
                catch (Exception e)
                {
                    ErrorListener?.Invoke(e);
                }
                finally
                {
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// 设置设备
        /// </summary>
        /// <param name="port">端口名称</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">奇偶校验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns></returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            // Initing makes CloseCom wait until the port has been rebuilt.
            Initing = true;
            var initSuccess = false;
            try
            {
                // An empty port name leaves any existing port untouched and returns false without
                // reporting an error.
                if (!string.IsNullOrEmpty(port))
                {
                    // The old port is closed, its handler removed and the port disposed;
                    // Receiveing is cleared so the next GetWeightLoop opens and listens on the new
                    // port.
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                        if (_DataReceivedHandler != null)
                            _SerialPort.DataReceived -= _DataReceivedHandler;
                        _SerialPort.Dispose();
                        Receiveing = false;
                    }
                    // Parity and stop bits are parsed as SerialPort enum names such as "None" or
                    // "One". A bad value throws into the catch and reaches ErrorListener.
                    _SerialPort = new SerialPort(port,
                        Convert.ToInt32(baudrate),
                        (Parity)Enum.Parse(typeof(Parity), parity),
                        Convert.ToInt32(databits),
                        (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // The port is opened only to send the start command once and is then closed
                    // again; GetWeightLoop reopens it for listening.
                    _SerialPort.Open();
                    var buffer = new byte[] { 0x3C, 0x44, 0x42, 0x3E, 0x09 };
                    _SerialPort.Write(buffer, 0, buffer.Length);
                    _SerialPort.Close();
                    // Set only after every step has succeeded.
                    initSuccess = true;
                }
            }
            catch (Exception e)
            {
                ErrorListener?.Invoke(e);
            }
            finally
            {
                Initing = false;
            }
            return initSuccess;
        }

        /// <summary>
        /// 去皮
        /// </summary>
        public void SerScaleTare()
        {
            // The 26 hex characters become the same 13 bytes as tareOrder in QuanotraOS2XReceive.
            var order = "AB00000000800400000000002F"; //去皮
            Write(HexStringToByte(order));
        }

        /// <summary>
        /// 置零
        /// </summary>
        public void SerScaleZero()
        {
            // Becomes the same 13 bytes as zeroOrder in QuanotraOS2XReceive.
            var order = "AB00000000800300000000002E"; //清零
            Write(HexStringToByte(order));
        }


        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="content">命令</param>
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
                // A closed port is opened just for this write and then closed through CloseCom.
                // CloseCom also clears Receiveing, so a later GetWeightLoop attaches a new
                // handler.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        /// <summary>
        /// 设置超时时间
        /// </summary>
        /// <param name="timeout"></param>
        public virtual void SetTimeout(int timeout)
        {
            // Only stored here; the value reaches the port at the next SetDevice.
            PortTimeout = timeout;
        }

        /// <summary>
        /// 设置延时时间
        /// </summary>
        /// <param name="delaytime"></param>
        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        //16进制转换
        private string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                // Each byte becomes two hex digits, padded with a leading zero and upper-cased, so
                // {0x01, 0xF4} gives "01F4".
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
            }
            return sb.ToString().ToUpper();
        }

        private static byte[] HexStringToByte(string hex)
        {
            // Expects an even number of uppercase hex digits; a trailing odd character is ignored.
            int len = (hex.Length / 2);
            byte[] result = new byte[len];
            char[] achar = hex.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                int pos = i * 2;
                // Each pair forms one byte, high digit first: "2F" gives 2 << 4 | 15 = 0x2F.
                result[i] = (byte)(toByte(achar[pos]) << 4 | toByte(achar[pos + 1]));
            }
            return result;
        }

        private static int toByte(char c)
        {
            // A digit's value is its position in the uppercase digit list.
            byte b = (byte)"0123456789ABCDEF".IndexOf(c);
            return b;
        }
    }
}
