/*
 * Drives a weighing scale over one serial port that every instance shares through static fields,
 * and passes parsed weights to the Listener callback from the port's DataReceived event. SetDevice
 * must run first to build and test-open the port, because GetWeightLoop and Write throw while no
 * port exists. GetWeightLoop then reopens the port, sends the one-byte request and attaches the
 * frame parser. The public Closing, Listening, Initing and Opening flags let CloseCom spin until
 * setup, opening and any running parse finish before it closes the port. Most failures go to
 * ErrorListener rather than being thrown.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace Device.BARSITDll
{
    /// <summary>
    /// Only the flags, listeners and settings belong to an instance; the port and its handler are
    /// static, so another instance's SetDevice replaces the port this one uses.
    /// </summary>
    public class BARSIT
    {
        #region 类级字段
        /// <summary>
        /// 关闭中
        /// </summary>
        public bool Closing = false;
        /// <summary>
        /// 监听中
        /// </summary>
        public bool Listening = false;
        /// <summary>
        /// 初始化中
        /// </summary>
        public bool Initing = false;
        /// <summary>
        /// 打开串口中
        /// </summary>
        public bool Opening = false;

        /// <summary>
        /// 延时读取
        /// </summary>
        private int _Delaytime = 0;
        /// <summary>
        /// 接收缓冲区大小
        /// </summary>
        private int _ReceivedBytes = 64;
        /// <summary>
        /// 串口超时时间
        /// </summary>
        private int _PortTimeout = 5000;
        /// <summary>
        /// 发送协议指令，默认为true
        /// </summary>
        private bool _SendProtocolOrder = true;
        #endregion

        #region 实例接口值
        /// <summary>
        /// 串口对象
        /// </summary>
        public static SerialPort _SerialPort;
        /// <summary>
        /// 当前挂在串口上的数据接收处理器
        /// </summary>
        private static SerialDataReceivedEventHandler _DataReceivedHandler;
        /// <summary>
        /// 延时读取
        /// </summary>
        public int Delaytime { get => _Delaytime; set => _Delaytime = value; }
        /// <summary>
        /// 接收缓冲区大小
        /// </summary>
        public int ReceivedBytes { get => _ReceivedBytes; set => _ReceivedBytes = value; }
        /// <summary>
        /// 监听器
        /// </summary>
        private Action<object> _Listener;

        /// <summary>
        /// 错误监听器
        /// </summary>
        private Action<Exception> _ErrorListener;

        /// <summary>
        /// 错误监听器
        /// </summary>
        public Action<Exception> ErrorListener { get => _ErrorListener; set => _ErrorListener = value; }
        /// <summary>
        /// 监听器
        /// </summary>
        public Action<object> Listener { get => _Listener; set => _Listener = value; }
        /// <summary>
        /// 串口读写超时
        /// </summary>
        public int PortTimeout { get => _PortTimeout; set => _PortTimeout = value; }

        /// <summary>
        /// 是否发送协议指令，默认为true
        /// </summary>
        public bool SendProtocolOrder { get => _SendProtocolOrder; set => _SendProtocolOrder = value; }
        #endregion

        #region Virtual 虚方法
        /// <summary>
        /// 关闭串口，等待初始化、打开和监听结束后再关闭
        /// </summary>
        public virtual void CloseCom()
        {
            // A second call made while a close is already under way returns at once instead of
            // waiting again.
            if (Closing) return;
            // Closing waits while SetDevice or GetWeightLoop is still opening or writing, so it
            // cannot land between their Open and Write; DoEvents keeps a calling UI thread pumping
            // messages while it spins.
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }
            // This is set before waiting on Listening, so any DataReceived call that starts now
            // returns without reading and the wait can end.
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    Application.DoEvents();
                }
                if (_SerialPort.IsOpen) _SerialPort.Close();
            }
            Closing = false;
        }

        /// <summary>
        /// 获取重量(启动监听线程)
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // A missing port is thrown to the caller, unlike the open and write errors below,
            // which go to ErrorListener.
            if(_SerialPort==null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            // The flag covers the whole open-and-request step so CloseCom waits for it; the
            // finally clears it even when Open fails.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                if (SendProtocolOrder)
                {
                    byte[] initPortOrder = new byte[] { 22 };
                    _SerialPort.Write(initPortOrder, 0, initPortOrder.Length);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported but not rethrown, so the handler below is still attached
                // even if the port failed to open.
                ErrorListener?.Invoke(ex);
            }
            finally
            {
                Opening = false;
            }
            // A handler attached by an earlier call is removed first, so the port keeps only one
            // handler and every frame is parsed and reported once.
            if (_DataReceivedHandler != null) _SerialPort.DataReceived -= _DataReceivedHandler;
            // The handler runs on the port's event thread once at least ReceivedBytesThreshold
            // bytes are waiting; SetDevice sets that threshold from ReceivedBytes.
            _DataReceivedHandler = (sender, args) =>
            {
                try
                {
                    // Once CloseCom has set Closing, incoming data is left unread so the close is
                    // not held up.
                    if (Closing)
                    {
                        return;
                    }
                    // Marks a parse in progress so CloseCom waits for it; the outer finally clears
                    // it on every path.
                    Listening = true;
                    // ReceivedBytes is read on every event, so changing it later alters the read
                    // size here but not the event threshold that SetDevice fixed.
                    byte[] received = new byte[ReceivedBytes];
                    // Read is bounded by the ReadTimeout set in SetDevice and may fill fewer than
                    // ReceivedBytes bytes, leaving the rest zero; a timeout reaches the
                    // TimeoutException catch.
                    _SerialPort.Read(received, 0, ReceivedBytes);
                    string revMsg = Encoding.ASCII.GetString(received);
                    int header = revMsg.IndexOf(Convert.ToChar(0x01));
                    try
                    {
                        // Offsets are relative to the first 0x01: 0x02 must follow it and 0x04
                        // must sit 25 bytes on. If those offsets run past the buffer, the inner
                        // catch reports the exception.
                        if (revMsg[header + 1] == Convert.ToChar(0x02) && revMsg[header + 25] == Convert.ToChar(0x04))
                        {
                            //10  00 00 80 CE 39  -S    0.00 kg 
                            //10 问  00 00 80 CE 39 问 -S 问  0.00 问 kg        /正负号有问题，(定义好像有的)
                            //10 00 00 80 CE 39 20 20 20 2D 53 20 20 20 0A 30 2E 30 30 20 6B 67 20
                            //START OF HEADER 1字节  双方约定
                            //START OF TEXT 1字节
                            //单方 3字节
                            //CAN bus 确认位  1 受理  0 驳回
                            //待输出相同 6字节
                            //待输出不相同 6字节
                            //STRING 1 8字节
                            //重量值开头 1字节 kg lb
                            //可能为负数 7字节
                            //空格 1字节
                            //kg 2字节
                            //发送字符 往秤台写数据
                            //设置毛重，0秤台清零， 去皮
                            //xxx 00 00 80 CE 39 1F 0D 0A 52 3E 3E 57 41 49 54 3C 3C FB 0D 0A
                            String wtinfo = revMsg.Substring(revMsg.IndexOf(Convert.ToChar(0x01)) + 14, 7);
                            // The seven characters at header+14 hold the signed weight. Only a
                            // field that starts with a space or a minus sign is reported; anything
                            // else is dropped silently.
                            if (wtinfo.StartsWith(" ") || wtinfo.StartsWith("-"))
                            {
                                // The optional delay from SetDelaytime blocks this handler before
                                // each report.
                                if (Delaytime > 0) Thread.Sleep(Delaytime);
                                if (wtinfo.StartsWith("-"))
                                {
                                    // Example: "-  0.45" loses its sign to give "  0.45", which
                                    // parses to 0.45, scales to 450 and is reported as weight
                                    // "-450".
                                    wtinfo = wtinfo.Replace("-", "").ToString();
                                    Listener?.Invoke(new { weight = "-" + Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString() });
                                }
                                else
                                {
                                    // Example: "  1.250" becomes "1250", so weights are reported
                                    // as strings in thousandths of the unit the scale sends.
                                    Listener?.Invoke(new { weight = Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString() });
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parse and index errors are reported without ending the handler, and
                        // Listening is still cleared.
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
                    Listening = false;
                }
            };
            // The handler is attached after the open attempt, so it takes frames from this point
            // on.
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">校验位</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            // The flag is raised so CloseCom waits until the port has been built, test-written and
            // closed again.
            Initing = true;
            bool setDeviceResult = false;
            try
            {
                // An empty or null port name leaves the current port untouched and returns false.
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            // The previous port is closed before the static field is pointed at
                            // the new one.
                            _SerialPort.Close();
                        }
                    }
                    // Parity and StopBits are parsed from enum names such as "None" or "One". A
                    // bad name or number throws into the catch, so the method returns false.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    // The timeouts and the threshold copy PortTimeout and ReceivedBytes now, so a
                    // later SetTimeout takes effect only on the next SetDevice.
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // Opening, sending the request and closing again tests the settings; the port
                    // is left closed for GetWeightLoop or Write to open.
                    _SerialPort.Open();

                    byte[] readWt = new byte[] { 22 };
                    _SerialPort.Write(readWt, 0, readWt.Length);

                    _SerialPort.Close();
                    setDeviceResult = true;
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
            return setDeviceResult;
        }

        /// <summary>
        /// 往串口写数据
        /// 比如看门狗狗叫
        /// </summary>
        /// <param name="content"></param>
        public virtual void Write(byte[] content)
        {
            // Errors from Open or Write also reach the caller here instead of going to
            // ErrorListener.
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened only for this write and then closed through CloseCom,
                // which first waits on the busy flags.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }

        /// <summary>
        /// 设置串口超时时间
        /// </summary>
        /// <param name="timeout"></param>
        public virtual void SetTimeout(int timeout)
        {
            // The value is only stored; the port's timeouts change on the next SetDevice.
            PortTimeout = timeout;
        }

        /// <summary>
        /// 延时约多少毫秒再进行数据读取
        /// </summary>
        /// <param name="delaytime"></param>
        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        /// <summary>
        /// 自定义归0
        /// </summary>
        public virtual void SetScaleZero()
        {

        }

        /// <summary>
        /// 自定义去皮
        /// </summary>
        public virtual void SetScaleTare()
        {

        }
        #endregion
    }
}
