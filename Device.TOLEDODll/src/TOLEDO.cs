/*
 * Drives a serial weighing device through a SerialPort. SetDevice builds and configures the port
 * from string settings, opens it once to send a fixed five-byte command, then closes it again.
 * GetWeightLoop reopens the port, can resend that command, and attaches a DataReceived handler
 * that reads a block of bytes, finds an STX/ETX frame, takes a five-character numeric field,
 * rounds it to an integer string and passes it to Listener. The public Closing, Initing, Opening
 * and Listening flags are shared across these paths, and CloseCom pumps Application.DoEvents until
 * they clear before closing. Errors go to ErrorListener instead of being thrown, except in Write.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Device.TOLEDODll
{
    public class TOLEDO
    {


        /// <summary>
        /// Busy flags set while the matching operation runs; CloseCom waits on Initing, Opening and
        /// Listening, and the data handler returns at once while Closing is set.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        /// <summary>
        /// Zero or a negative value skips the sleep in the data handler.
        /// </summary>
        private int _Delaytime = 0;

        /// <summary>
        /// 延时时间(毫秒),后台数据过来时等一会再读取,因为人放的东西经常后台数据已经过来了,但是称好像静止了
        /// </summary>
        public int Delaytime { get => _Delaytime; set => _Delaytime = value; }

        /// <summary>
        /// Used as the read length in the handler on every event, but copied to
        /// ReceivedBytesThreshold only inside SetDevice, so a later change affects the threshold
        /// only after SetDevice runs again.
        /// </summary>
        private int _ReceivedBytes = 40;

        /// <summary>
        /// 监测数据大小,由于是动态称重,设备会一直返回数据,用几个字节代表数据到达判断为读取数据,默认40个字节
        /// </summary>
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        
        /// <summary>
        /// 错误监听,出现超时等错误时会回调,为了友好提示给用户
        /// </summary>
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }

        /// <summary>
        /// 数据回调
        /// </summary>
        public Action<object> Listener { get => _Listener ; set => _Listener = value; }

        /// <summary>
        /// Copied to ReadTimeout and WriteTimeout only when SetDevice creates the port; later
        /// changes do not reach an existing port.
        /// </summary>
        private int _PortTimeout = 5000;

        /// <summary>
        /// 设备超时
        /// </summary>
        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }


        /// <summary>
        /// Null until SetDevice gets a non-empty port name; each such call replaces it with a new
        /// SerialPort.
        /// </summary>
        public SerialPort _SerialPort;

        private bool _SendProtocolOrder = false;
        /// <summary>
        /// 是否开启协议发送,默认false,发送4, 2, 49, 48, 3协议,一些型号连接不发送指令就取到数据
        /// </summary>
        public bool SendProtocolOrder { get => _SendProtocolOrder; set => _SendProtocolOrder = value; }

        private Action<object> _Listener;
        private Action<Exception> _ErrorListener;
        /// <summary>
        /// Kept so a later GetWeightLoop call can detach the handler it attached to _SerialPort
        /// before.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler;

        /// <summary>
        /// 关闭设备
        /// </summary>
        public void CloseCom()
        {
            // A call made while a close is already running returns immediately.
            if (Closing) return;

            while (Initing) Application.DoEvents();//正在初始化
            while (Opening) Application.DoEvents();//正在连接

            // Set before waiting on Listening, so new DataReceived events return early while the
            // current read finishes.
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening) Application.DoEvents();//正在监听

                if (_SerialPort.IsOpen) _SerialPort.Close();//关闭连接
            }
            Closing = false;

        }

        /// <summary>
        /// 持续称
        /// </summary>
        public void GetWeightLoop()
        {
            if (_SerialPort == null)
            {
                ErrorListener?.Invoke(new Exception("设备未初始化,请先调用SetDevice方法"));
                return;
            }

            // Opening makes CloseCom wait while the port opens; it is cleared after the try block
            // even when an error was reported.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                if (SendProtocolOrder)
                {
                    //发送指令
                    byte[] m = { 0x04, 0x02, 0x31, 0x30, 0x03 };
                    _SerialPort.Write(m, 0, m.Length);
                }
            }
            catch (Exception e)
            {
                ErrorListener?.Invoke(e);
            }
            Opening = false;

            // The handler attached by an earlier call is removed first, so each frame is parsed
            // and reported once.
            if (_DataReceivedHandler != null) _SerialPort.DataReceived -= _DataReceivedHandler;
            // Runs on the port's event thread, reads ReceivedBytes bytes per event and decodes
            // them with the system default code page.
            _DataReceivedHandler = (sender, args) =>
            {
                if (Closing) return;//正在关闭
                try
                {
                    Listening = true;

                    byte[] buffer = new byte[ReceivedBytes];
                    _SerialPort.Read(buffer, 0, ReceivedBytes);
                    string content = System.Text.Encoding.Default.GetString(buffer);

                    // If no STX is present this is -1, and IndexOf with a start of -1 throws; the
                    // outer catch reports it.
                    int indexstx = content.IndexOf(Convert.ToChar(2));
                    int indexetb = content.IndexOf(Convert.ToChar(3), indexstx);

                    // Example: STX at 3 and ETX at 20 pass, since 3 < 20, 3 < 41 and 20 < 65; a
                    // Substring running past the text throws into the outer catch.
                    if (indexstx < indexetb && indexstx < 41 && indexetb < 65)//保证数据完整性
                    {
                        // The frame is 26 characters from STX to its ETX, which was found above.
                        var ccc = content.Substring(indexstx, 26);
                        try
                        {
                            // Characters 6 to 10 of the frame hold the weight; " 12.6" parses to
                            // 12.6 and Convert.ToInt32 rounds it to 13, while 12.5 rounds to even
                            // and gives 12.
                            string value = ccc.Substring(6, 5);
                            value = Convert.ToInt32(Convert.ToDouble(value)).ToString();//浮点型转换成int型

                            // The sleep comes after parsing, so the value reported is the one read
                            // before the wait.
                            if(Delaytime > 0) Thread.Sleep(Delaytime);

                            // Sent as a one-element Tuple<string>, so listeners must cast the
                            // object to read it.
                            Listener?.Invoke(new Tuple<string>(value));
                        }
                        catch (Exception e)
                        {
                            ErrorListener?.Invoke(e);
                        }
                    }
                }
                catch (TimeoutException e)
                {
                    // Raised when Read waits longer than ReadTimeout.
                    ErrorListener?.Invoke(e);
                }
                catch (Exception e)
                {
                    ErrorListener?.Invoke(e);
                }
                finally
                {
                    // Cleared in finally so CloseCom's wait on Listening ends even after an error.
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        public virtual bool SetDevice(string port, string baudrate,
              string parity, string databits, string stopbite)
        {
            // Initing makes CloseCom wait until configuration finishes.
            Initing = true;
            bool ret = false;
            try
            {

                // A null or empty port name leaves the current port untouched and returns false.
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen) _SerialPort.Close();//关闭之前的端口
                    }

                    // baudrate and databits must parse as integers, and parity and stopbite must
                    // name Parity and StopBits members such as "None" or "One"; otherwise the
                    // exception is reported and false is returned.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));

                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;

                    // DataReceived is raised once at least this many bytes are buffered, matching
                    // the handler's read size.
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;

                    _SerialPort.Open();

                    //发送指令
                    byte[] m = { 0x04, 0x02, 0x31, 0x30, 0x03 };

                    _SerialPort.Write(m, 0, m.Length);

                    // The port is left closed here; GetWeightLoop and Write open it again when
                    // needed.
                    _SerialPort.Close();

                    ret = true;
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
            return ret;
        }

        /// <summary>
        /// 向设备写入指令
        /// </summary>
        /// <param name="content">指令数据</param>
        public virtual void Write(byte[] content)
        {
            // Unlike the other methods, this throws to the caller instead of using ErrorListener.
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened only for this write and closed again through CloseCom,
                // which may wait on the busy flags.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }

        }

        public virtual void SetTimeout(int timeout)
        {
            // Only stores the value; the port's timeouts change on the next SetDevice.
            PortTimeout = timeout;
        }

        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        /// <summary>
        /// 设置设备当前值为零点
        /// </summary>
        public virtual void SetScaleZero()
        {

        }

        /// <summary>
        /// 设置设备当前值为皮重
        /// </summary>
        public virtual void SetScaleTare()
        {

        }

    }
}
