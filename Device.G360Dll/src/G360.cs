/*
 * Configures a serial port for a weighing indicator and turns each fixed-size frame it sends into
 * a weight passed to a callback. SetDevice must run first: it builds the port, copies PortTimeout
 * and ReceivedBytes into it, and test-opens it. GetWeightLoop then opens the port and attaches a
 * DataReceived handler that parses the value after '=' and calls Listener or ErrorListener.
 * CloseCom pumps the message loop until the shared Initing, Opening and Listening flags clear, and
 * only then closes the port.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Device.G360Dll

{
    /// <summary>
    /// G360:ME系列应变数字称重仪表 
    /// </summary>
    public class     G360
    {
        /// <summary>
        /// Replaced by each SetDevice call whose settings parse; Write and GetWeightLoop throw
        /// while it is still null.
        /// </summary>
        public SerialPort _SerialPort;
        /// <summary>
        /// 是否正在关闭
        /// </summary>
        public bool Closing = false;
        /// <summary>
        /// 是否正在监听
        /// </summary>
        public bool Listening = false;
        /// <summary>
        /// 是否正在初始化
        /// </summary>
        public bool Initing = false;
        /// <summary>
        /// 是否正在连接
        /// </summary>
        public bool Opening = false;

        /// <summary>
        /// Milliseconds slept on the event thread after a weight is parsed and before Listener is
        /// called; zero or less skips the sleep.
        /// </summary>
        private int _Delaytime = 0;
        /// <summary>
        /// Bytes read per frame; SetDevice also makes it the port's ReceivedBytesThreshold, so a
        /// change made after SetDevice alters the read size but not when the event fires.
        /// </summary>
        private int _ReceivedBytes = 40;
        /// <summary>
        /// Applied to the read and write timeouts only when SetDevice creates a port.
        /// </summary>
        private int _PortTimeout = 5000;
        /// <summary>
        /// 连接端口
        /// </summary>
        private Action<object> _Listener;
        /// <summary>
        /// 错误
        /// </summary>
        private Action<Exception> _ErrorListener;
        /// <summary>
        /// Kept so a later GetWeightLoop call can detach the handler this one attached.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler;
        /*
         *  仪表延时
         *  如果设备网通道连接成功，但采集不成功，那么仪表协议可能存在延时
         *  在数据采集之后延时设置的时间
         * */
        public int Delaytime { get => _Delaytime; set => _Delaytime = value; }
        /// <summary>
        /// 读取字节数
        /// </summary>
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        /// <summary>
        /// 错误
        /// </summary>
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }
        /// <summary>
        /// 连接串口
        /// </summary>
        public Action<object> Listener { get => _Listener; set => _Listener = value; }
        /// <summary>
        /// 端口超时时间
        /// </summary>
        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public virtual void CloseCom()
        {
            // Returns at once if a close is already running, which stops re-entry through the
            // DoEvents calls below.
            if (this.Closing)
            {
                return;
            }
            //  如果正在连接或初始化
            while (this.Initing)
            {
                // Pumps window messages so the UI keeps running until SetDevice clears Initing.
                Application.DoEvents();
            }
            while (this.Opening)
            {
                Application.DoEvents();
            }

            // Set before waiting on Listening so the data handler returns early instead of
            // starting another read.
            this.Closing = true;
            if (_SerialPort != null)
            {
                while (Listening) //如果不释放，假开关时会重复创建资源，开得快的话会导致压力过大crash
                {
                    Application.DoEvents();
                }
                if (_SerialPort.IsOpen) { this._SerialPort.Close(); }
            }
            this.Closing = false;
        }

        /// <summary>
        /// 获取重量(循环)
        /// </summary>
        public virtual void GetWeightLoop()
        {
            if (this._SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            this.Opening = true;
            // An open failure goes to ErrorListener, but the handler below is still attached.
            try
            {
                if (!this._SerialPort.IsOpen)
                {
                    this._SerialPort.Open();
                }
            }
            catch (Exception ss) { ErrorListener?.Invoke(ss); }
            finally { this.Opening = false; }
            // The handler added by an earlier call is removed first, so the port has only one.
            this._SerialPort.DataReceived -= _DataReceivedHandler;
            // Runs on the port's event thread each time the byte threshold is reached; Listening
            // stays true for the whole run so CloseCom waits for it.
            _DataReceivedHandler = (sender, args) =>
            {
                try
                {
                    if (this.Closing)
                    {
                        return;
                    }
                    this.Listening = true;
                    byte[] readBuffer = new byte[ReceivedBytes];
                    // Read may return fewer bytes than requested; any unfilled tail of the buffer
                    // stays zero.
                    _SerialPort.Read(readBuffer, 0, ReceivedBytes);
                    string result = Encoding.Default.GetString(readBuffer);
                    try
                    {
                        // With no '=', IndexOf gives -1 and the seven characters are taken from
                        // the start; fewer than seven characters after it makes Substring throw
                        // into the inner catch.
                        int index = result.IndexOf("=");
                        string weight = result.Substring(index + 1, 7);
                        // The digits arrive in reverse order: '05.1000' reverses to '0001.50'.
                        string s1 = new string(weight.ToCharArray().Reverse().ToArray());
                        // The parsed value times 1000 is rounded to a whole number: 1.50 becomes
                        // '1500'.
                        s1 = Convert.ToInt32(Convert.ToDouble(s1) * 1000).ToString() ?? "";
                        if (Delaytime > 0)
                            Thread.Sleep(Delaytime);
                        Listener?.Invoke(new { Weight = s1 });
                    }
                    catch (Exception ex)
                    {
                        ErrorListener?.Invoke(ex);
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
                    this.Listening = false;
                }
            };
            this._SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// 设置端口(循环)
        /// </summary>
        /// <param name="port">串口名称</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">校验位</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns></returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            this.Initing = true;
            bool isOk = false;
            try
            {
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen) { this._SerialPort.Close(); }
                    }
                    // Parity and stop bits are parsed by enum name, such as 'None' and 'One'; a
                    // bad name or number throws and leaves isOk false, though any old port has
                    // already been closed.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // Opening and closing at once only proves the port can be opened;
                    // GetWeightLoop opens it for listening.
                    this._SerialPort.Open();
                    this._SerialPort.Close();
                    isOk = true;
                }
            }
            catch (Exception ss)
            {
                ErrorListener?.Invoke(ss);
            }
            finally
            {
                this.Initing = false;
            }
           
            return isOk;
        }

        /// <summary>
        /// 向串口内发送数据
        /// </summary>
        /// <param name="content"></param>
        public virtual void Write(byte[] content)
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened just for this write and then closed through CloseCom,
                // which first waits on the busy flags.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        /// <summary>
        /// Affects only ports created by later SetDevice calls.
        /// </summary>
        public virtual void SetTimeout(int timeout)
        {
            PortTimeout = timeout;
        }

        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        /// <summary>
        /// 指令-置零
        /// </summary>
        public virtual void SetScaleZero()
        {
        }


        /// <summary>
        /// 指令-去皮
        /// </summary>
        public virtual void SetScaleTare()
        {
        }
    }
}
