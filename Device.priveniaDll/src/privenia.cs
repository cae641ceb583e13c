/*
 * Drives a scale attached to a serial port. SetDevice builds a SerialPort and opens it once to
 * test it. GetWeightLoop opens the port and attaches a DataReceived handler that turns each frame
 * into a weight reported through Listener. CloseCom shuts the port down. Write sends raw bytes,
 * opening and closing the port itself when needed. The public Initing, Opening, Listening and
 * Closing flags are shared across these paths so that CloseCom waits for setup, opening and any
 * read in progress to end before closing. SetDevice and GetWeightLoop mostly report failures to
 * ErrorListener instead of throwing them.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace Device.priveniaDll
{
    public class privenia
    {
        /// <summary>
        /// SetDevice, GetWeightLoop and the receive handler set and clear these flags, and CloseCom
        /// polls them. The handler runs on the serial port's event thread, so the flags are read
        /// across threads.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        private int _Delaytime = 0;
        /// <summary>
        /// Serves both as the event threshold given to the port in SetDevice and as the number of
        /// bytes read per event, so each event is expected to carry a whole frame.
        /// </summary>
        private int _ReceivedBytes = 64;
        /// <summary>
        /// Copied into the port's read and write timeouts only inside SetDevice, so a change made
        /// through SetTimeout applies to the next port created, not the current one.
        /// </summary>
        private int _PortTimeout = 5000;
        public SerialPort _SerialPort;
        private SerialDataReceivedEventHandler _DataReceivedHandler;
        /// <summary>
        /// Receives an anonymous object whose Weight property holds the weight as a string counted
        /// in thousandths.
        /// </summary>
        private Action<Object> _Listener;
        private Action<Exception> _ErrorListener;
        /// <summary>
        /// 延迟时间
        /// </summary>
        public int Delaytime { get => _Delaytime; set => _Delaytime = value; }
        /// <summary>
        /// 字节长度
        /// </summary>
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }
        public Action<Object> Listener { get => _Listener; set => _Listener = value; }

        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public virtual void CloseCom()
        {
            // If a close is already running, a second call returns at once, for example the
            // CloseCom at the end of Write.
            if (Closing) { return; }

            // Busy-waits while pumping window messages, so the UI keeps responding until SetDevice
            // or GetWeightLoop clears its flag.
            while (Initing)
            {
                Application.DoEvents();
            }

            while (Opening)
            {
                Application.DoEvents();
            }

            // Set before the wait on Listening so that new receive events return early instead of
            // starting another read.
            Closing = true;  //关闭端口时 设置true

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

            Closing = false;  //运行至此 说明端口已关闭  设为false
        }

        /// <summary>
        /// 获得重量
        /// </summary>
        public virtual void GetWeightLoop()
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            // Makes CloseCom wait until the open attempt finishes; a failed open is reported, and
            // the handler is still attached below.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen) { _SerialPort.Open(); }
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
                Opening = false;
            }
            // The handler attached by an earlier call is removed first, so frames are read once.
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            _DataReceivedHandler = (sender, args) =>
            {
                try
                {
                    if (Closing) { return; }

                    Listening = true;  //设置 正在侦听数据 为true

                    // Read may fill fewer bytes than requested and leave trailing zeros; if no
                    // data arrives within ReadTimeout it throws TimeoutException, which is caught
                    // below.
                    byte[] ByteBuffer = new byte[ReceivedBytes];
                    _SerialPort.Read(ByteBuffer, 0, ReceivedBytes);
                    string sInput = Encoding.Default.GetString(ByteBuffer);

                    // A frame is recognized by byte 1 followed directly by byte 2; the weight text
                    // is the seven characters starting three positions after byte 1.
                    var startIndex = sInput.IndexOf(Convert.ToChar(1));
                    if (sInput[startIndex + 1] == Convert.ToChar(2))
                    {
                        try
                        {
                            string info = sInput.Substring(sInput.IndexOf(Convert.ToChar(1)) + 3, 7);
                            info = (Convert.ToInt32(Convert.ToDouble(info) * 1000)).ToString();
                            // The delay runs inside the handler while Listening is still true, so
                            // CloseCom also waits through it.
                            if (Delaytime > 0) Thread.Sleep(Delaytime);
                            if (Listener != null)
                            {
                                Listener(new
                                {
                                    Weight = info,
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ErrorListener != null)
                            {
                                ErrorListener(ex);
                            }
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    if (ErrorListener != null)
                    {
                        ErrorListener(ex);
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
                    Listening = false;  //设置 正在侦听数据 为false
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// 初始化串口
        /// </summary>
        /// <param name="port">端口名</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">奇偶校验检查协议</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            // Makes CloseCom wait until the port has been replaced.
            Initing = true;  //设置 正在初始化 为true
            bool Success = false;

            try
            {
                if (!String.IsNullOrEmpty(port))
                {
                    // The previous port is closed before the new instance replaces it.
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    // Parity and stop bits are parsed as enum names or numbers; a bad value or a
                    // non-numeric rate throws, and SetDevice then returns false.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity),
                            Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // The port is opened and closed once to check the settings, and stays closed
                    // until GetWeightLoop or Write opens it.
                    _SerialPort.Open();
                    //测试连接
                    _SerialPort.Close();

                    Success = true;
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
                Initing = false;  //设置 正在初始化 为false
            }

            return Success;
        }

        /// <summary>
        /// 发送命令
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
                // A closed port is opened just for this write, then closed again through CloseCom,
                // which waits on the same flags.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        public virtual void SetTimeout(int timeout)
        {
            PortTimeout = timeout;
        }

        /// <summary>
        /// The value is read on each frame, so a change applies from the next weight notification.
        /// </summary>
        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        /// <summary>
        /// 天平归零
        /// </summary>
        public virtual void SetScaleZero()
        {
            
        }

        /// <summary>
        /// 天平去皮
        /// </summary>
        public virtual void SetScaleTare()
        {

        }
    }
}
