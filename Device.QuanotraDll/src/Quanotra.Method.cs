/*
 * Drives a scale on a serial port in listen mode. SetDevice builds and configures the port, sends
 * a fixed init message and closes the port again. GetWeightLoop reopens it and attaches a
 * DataReceived handler that parses each block of bytes into a weight, passes it to Listener and
 * sends failures to ErrorListener. The public flags Initing, Opening, Closing and Listening are
 * shared between the caller's thread and the serial event thread: CloseCom waits for the first two
 * and for a running handler before closing, and the handler skips its work while Closing is set.
 * SetDevice must run before GetWeightLoop or Write, which otherwise throw.
 */
using Device.QuanotraDll;
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace Device.QuanotraDll
{
    /// <summary>
    /// 持续只取数据
    /// </summary>
    partial class Quanotra
    {
        #region 初始化
        /// <summary>
        /// 关闭设备端口函数
        /// </summary>
        public virtual void CloseCom()
        {
            // A second call made while a close is already in progress returns at once instead of
            // waiting again.
            if (Closing) return;
            while (Initing)
            {
                // Busy-waits, pumping window messages, until SetDevice's finally block clears
                // Initing; the wait has no timeout.
                Application.DoEvents();
            }
            // Same wait for GetWeightLoop's open step, whose finally block clears Opening.
            while (Opening)
            {
                Application.DoEvents();
            }
            // Set before waiting on Listening, so any new DataReceived call returns at its first
            // check and cannot start another read during the close.
            Closing = true;
            if (_SerialPort != null)
            {
                // Waits for a handler already past that check to finish its read and callbacks
                // before the port is closed under it.
                while (Listening)
                {
                    Application.DoEvents();
                }
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            // Cleared after the close so that a later GetWeightLoop can reopen the port; while
            // set, its handler would ignore all data.
            Closing = false;
        }
        /// <summary>
        /// 读取设备数据
        /// </summary>
        public virtual void GetWeightLoop()
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            // Opening makes a concurrent CloseCom wait until the open and the optional init write
            // are done.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                // The init message is sent here only when SendProtocolOrder is true; SetDevice has
                // already sent the same bytes once.
                if (SendProtocolOrder)
                {
                    //初始化指令
                    byte[] message = new byte[] { 60, 80, 66, 62, 9 };
                    _SerialPort.Write(message, 0, message.Length);
                }
            }
            catch (Exception ex)
            {
                // Open or write failures are reported, not thrown, and the handler below is still
                // attached afterwards.
                if(ErrorListener != null) ErrorListener(ex);
            }
            finally
            {
                Opening = false;
            }
            // The handler attached by an earlier call is removed first, so each frame gives one
            // callback.
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            // Runs on the serial event thread each time the ReceivedBytesThreshold set from
            // ReceivedBytes in SetDevice is reached.
            _DataReceivedHandler = delegate (System.Object sender, SerialDataReceivedEventArgs args)
            {
                try
                {
                    if (Closing) return;
                    // Marks a read in progress for CloseCom; the finally block clears it on every
                    // path, including the early return above.
                    Listening = true;
                    // Uses the current ReceivedBytes, which can differ from the port's threshold
                    // if the property changed after SetDevice.
                    byte[] buffer = new byte[ReceivedBytes];
                    _SerialPort.Read(buffer, 0, ReceivedBytes);
                    String s = System.Text.Encoding.Default.GetString(buffer);
                    int n = s.IndexOf(Convert.ToChar(1));
                    // Same header rule as in QuanotraReceive: byte 1 then byte 2. A missing 1 reads
                    // s[0], and an out-of-range index goes to ErrorListener.
                    if (s[n + 1] == Convert.ToChar(2))
                    {
                        try
                        {
                            string strWeight = s.Substring(s.IndexOf(Convert.ToChar(1)) + 3, 7);
                            strWeight = (Convert.ToInt32(Convert.ToDouble(strWeight) * 1000)).ToString() ?? "";
                            // Delaytime pauses the event thread before each callback while
                            // Listening stays set, so it also delays CloseCom.
                            if (Delaytime > 0)
                                Thread.Sleep(Delaytime);
                            if (Listener != null)
                                Listener(new
                                {
                                    Weight = strWeight,
                                    Name = "Quanotra"
                                });
                        }
                        catch (Exception ex)
                        {
                            // Weight text that is not a number is reported here, and later data is
                            // still handled.
                            if (ErrorListener != null)
                                ErrorListener(ex);
                        }
                    }
                }
                catch (TimeoutException ex)
                {
                    if (ErrorListener != null)
                        ErrorListener(ex);
                }
                catch (Exception ex)
                {
                    if (ErrorListener != null)
                        ErrorListener(ex);
                }
                finally
                {
                    Listening = false;
                }
            };
            _SerialPort.DataReceived += _DataReceivedHandler;
        }
        /// <summary>
        ///打开设备
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="baudrate">比特率</param>
        /// <param name="parity">校验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns>成功true</returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            Initing = true;
            bool sucess = false;
            try
            {
                // An empty port name leaves any existing port untouched and returns false.
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    // Parses the settings text: baudrate and databits as integers, and parity and
                    // stopbite as Parity and StopBits names or numbers. Bad text throws and is
                    // rethrown below.
                    _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    // PortTimeout and ReceivedBytes are copied into the port only here, so
                    // SetTimeout or a new ReceivedBytes takes effect at the next SetDevice.
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;
                    // The port is opened only to send the init message and is closed again;
                    // GetWeightLoop or Write reopens it.
                    _SerialPort.Open();
                    //初始化指令
                    byte[] message = new byte[] { 60, 80, 66, 62, 9 };
                    _SerialPort.Write(message, 0, message.Length);
                    _SerialPort.Close();
                    sucess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Initing is cleared even on failure, so CloseCom does not wait on it forever.
                Initing = false;
            }
            return sucess;
        }
        #endregion

        #region 功能函数
        /// <summary>
        /// 写input内存
        /// </summary>
        /// <param name="content">写数据的字节集</param>
        public virtual void Write(byte[] content)
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请先调用SetDevice方法");
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(content, 0, content.Length);
            }
            else
            {
                // A closed port is opened for this one write and closed again through CloseCom,
                // leaving it as it was found.
                _SerialPort.Open();
                _SerialPort.Write(content, 0, content.Length);
                CloseCom();
            }
        }
        /// <summary>
        /// 归零
        /// </summary>
        public void SetScaleZero()
        {
        }
        /// <summary>
        /// 去皮
        /// </summary>
        public void SetScaleTare()
        {
        }
        /// <summary>
        /// 设置超时
        /// </summary>
        /// <param name="timeout">超时时间</param>
        public virtual void SetTimeout(int timeout)
        {
            // Stored only; the next SetDevice applies it to the port.
            PortTimeout = timeout;
        }
        /// <summary>
        /// 设置延迟
        /// </summary>
        /// <param name="delaytime">延迟时间</param>
        public virtual void SetDelaytime(int delaytime)
        {
            // Read by the data handler on every frame, so the change takes effect at once.
            Delaytime = delaytime;
        }
        #endregion
    }
}
