/*
 * Drives a serial-port scale. SetDevice builds and configures the port, opens it long enough to
 * send a seven-byte start sequence, and closes it again. GetWeightLoop then reopens the port,
 * optionally resends that sequence, and installs a DataReceived handler that parses each frame
 * into net weight, tare, tare status and stability and passes them to Listener. The last decoded
 * weights are kept in fields so SetScaleTare can build its command from them. Failures go to
 * ErrorListener instead of being thrown, except when the port was never created, and the four
 * public flags coordinate CloseCom with setup, opening and frame handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;

namespace Device.NORVONEXDll
{
    public class NORVONEX
    {
        #region 参数
        /// <summary>
        /// Busy flags. Each one is set while its operation runs. CloseCom waits on Initing, Opening
        /// and Listening, and the data handler drops frames while Closing is true.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        #endregion

        #region 属性
        private int _Delaytime=0;
        /// <summary>
        /// Used both as the read size in the data handler and as the port's ReceivedBytesThreshold,
        /// so DataReceived fires once at least this many bytes are buffered. It is copied to the
        /// port only when SetDevice runs.
        /// </summary>
        private int _ReceivedBytes = 48;
        /// <summary>
        /// Applied in milliseconds to both ReadTimeout and WriteTimeout in SetDevice. Changing it
        /// later does not touch a port that already exists.
        /// </summary>
        private int _PortTimeout = 5000;
        private bool _SendProtocolOrder=false;

        /// <summary>
        /// Last values decoded by the data handler, with weights multiplied by 1000. SetScaleTare
        /// reads net plus tare from here, and all are zero until the first frame.
        /// </summary>
        private int _NetWeight = 0;
        private int _TareWeight = 0;
        private int _TareStatus = 0;
        private int _Stable = 0;

        /// <summary>
        /// 连接延迟
        /// </summary>
        public int Delaytime
        {
            get { return _Delaytime; }
            set { _Delaytime = value; }
        }

        //接收字节数
        public int ReceivedBytes
        {
            get { return _ReceivedBytes; }
            set { _ReceivedBytes = value; }
        }

        //异常回调
        private Action<Exception> _ErrorListener;
        public Action<Exception> ErrorListener
        {
            get { return _ErrorListener; }
            set { _ErrorListener = value; }
        }

        //监听地址
        private Action<Object> _Listener;
        public Action<Object> Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }
        /// <summary>
        /// Created by SetDevice. While it is null, GetWeightLoop and Write throw.
        /// </summary>
        public SerialPort _SerialPort;
        /// <summary>
        /// Kept so that the next GetWeightLoop call can detach the previous handler.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler;


        //设备接收/发送超时
        public int PortTimeout
        {
            get { return _PortTimeout; }
            set { _PortTimeout = value; }
        }

        /// <summary>
        /// 发送协议命令获取重量
        /// 
        /// </summary>
        public bool SendProtocolOrder
        {
            get { return _SendProtocolOrder; }
            set { _SendProtocolOrder = value; }
        }


        #endregion

        #region 方法
        /// <summary>
        /// 关闭接口
        /// </summary>
        public virtual void CloseCom()
        {
            // A second call made while a close is running returns at once.
            if (Closing)
                return;
            // Pumps the Windows message loop while SetDevice or the opening part of GetWeightLoop
            // runs, so a call from the UI thread keeps the UI responsive while it waits.
            while (Initing)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            while (Opening)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // Set before waiting on Listening, so new DataReceived calls return early instead of
            // lengthening the wait.
            Closing = true;
            if (_SerialPort != null)
            {
                // Waits for a frame read in progress to finish before the port is closed under it.
                while (Listening)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            Closing = false;
        }

        /// <summary>
        /// 电子台秤获取数值循环方法
        /// 
        /// </summary>
        public virtual void GetWeightLoop() { 
            // SetDevice must have created the port first.
            if (_SerialPort == null)
                throw new Exception("设备未初始化,请先调用SetDevice方法");

            // While Opening is set, CloseCom waits until the port is open and the optional request
            // has been written.
            Opening = true;
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                // When SendProtocolOrder is true, resends the same seven-byte sequence that
                // SetDevice writes during setup.
                if (SendProtocolOrder)
                {
                    byte[] arry = new byte[] { 0x1B, 0x01, 0x02, 0x1B, 0x00, 0x03, 0x0A };
                    _SerialPort.Write(arry, 0, arry.Length);
                }

            }
            catch (Exception ex)
            {
                // Open or write failures are only reported, and the handler below is still
                // attached.
                if (ErrorListener != null)
                    ErrorListener(ex);
            }finally
            {
                Opening = false;
            }

            // Any handler attached by an earlier call is removed first, so each frame raises
            // Listener once.
            if (_DataReceivedHandler != null)
                _SerialPort.DataReceived -= _DataReceivedHandler;
            // SerialPort raises DataReceived on one of its own threads, not on the caller's
            // thread.
            _DataReceivedHandler = new SerialDataReceivedEventHandler(delegate(object sender, SerialDataReceivedEventArgs args)
            {
                try
                {
                    if (Closing)
                        return;
                    Listening=true;
                    // Reads up to ReceivedBytes bytes. If fewer arrive, the rest of the buffer
                    // stays zero.
                    byte[] b = new Byte[ReceivedBytes];
                    _SerialPort.Read(b, 0, ReceivedBytes);

                    // A frame is the bytes from the first 0x01 up to, but not including, the next
                    // 0x01. Without two markers in this read, the data is dropped.
                    int ii = b.ToList().FindIndex(i => i == 0x01);
                    if (ii == -1) return;
                    int indexOf01two = b.ToList().FindIndex(ii + 1, i => i == 0x01);
                    if (indexOf01two == -1) return;

                    // For example, markers at 3 and 30 give a 27-byte frame that starts with 0x01.
                    var newb2 = b.ToList().Skip(ii).Take(indexOf01two - ii).ToList();

                    // Only frames whose second byte is 0x02 are decoded, and others are ignored. A
                    // frame shorter than 21 bytes makes the index below throw, and that exception
                    // reaches ErrorListener.
                    if (newb2[1] == 0x02)
                    {
                        try
                        {
                            // Byte 20 holds status bits: 0x20 gives tareStatus and 0x08 gives
                            // stable.
                            int state = System.Convert.ToInt32(newb2[20]);
                            int tareStatus = (state & 0x20) >> 5;
                            var newNetb = newb2.Skip(2).Take(7).ToArray();
                            int netWeightTrue = Convert.ToInt32(Convert.ToDouble(Encoding.Default.GetString(newNetb)) * 1000);
                            var newPoundb = newb2.Skip(11).Take(7).ToArray();
                            int poundTrue = Convert.ToInt32(Convert.ToDouble(Encoding.Default.GetString(newPoundb)) * 1000);
                            int stable = (state & 0x08) >> 3;

                            this._NetWeight = netWeightTrue;
                            this._TareWeight = poundTrue;
                            this._Stable = stable;
                            this._TareStatus = tareStatus;

                            // Listener receives an anonymous object, so consumers must read its
                            // properties through reflection or dynamic.
                            if (Listener != null)
                                Listener(new { netWeight = netWeightTrue, tareWeight = poundTrue, tareStatus = tareStatus, stable = stable.ToString(), type = "NORVONEX" });
                        }
                        catch(Exception ex)
                        {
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
                    // Cleared in every outcome so that CloseCom's wait can end.
                    Listening = false;
                }

            });
            _SerialPort.DataReceived += _DataReceivedHandler;
        }

        /// <summary>
        /// 设置接口
        /// </summary>
        /// <param name="port">串口</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">检验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns></returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite)
        {
            // Returns true only when the port was built, opened, sent the start sequence and
            // closed again. An empty port name returns false, and any failure returns false after
            // being passed to ErrorListener.
            Initing = true;
            bool bo = false;
            try
            {
                if (!String.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null)
                    {
                        if (_SerialPort.IsOpen)
                        {
                            _SerialPort.Close();
                        }
                    }
                    // Parity and stop bits are parsed by enum name, such as "None" or "One". An
                    // unknown name throws and is reported.
                    _SerialPort = new SerialPort(port,
                        Convert.ToInt32(baudrate),
                        (Parity)Enum.Parse(typeof(Parity), parity),
                        Convert.ToInt32(databits),
                        (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                    _SerialPort.ReadTimeout = PortTimeout;
                    _SerialPort.WriteTimeout = PortTimeout;
                    // Because this threshold is fixed here, a later change to ReceivedBytes needs
                    // another SetDevice call to take effect on the port.
                    _SerialPort.ReceivedBytesThreshold = ReceivedBytes;


                    // The port is left closed afterwards, and GetWeightLoop reopens it.
                    _SerialPort.Open();
                    byte[] arry = new byte[] { 0x1B, 0x01, 0x02, 0x1B, 0x00, 0x03, 0x0A };
                    _SerialPort.Write(arry, 0, arry.Length);
                    _SerialPort.Close();
                    bo = true;
                }
            }catch(Exception ex)
            {
                if (ErrorListener!=null)
                    ErrorListener(ex);
            }
            finally
            {
                Initing = false;
            }
            return bo;
        }


        /// <summary>
        /// 写入数据
        /// </summary>
        /// <param name="content"></param>
        public virtual void Write(Byte[] content)
        {
            if (_SerialPort == null)
                throw new Exception("设备未初始化,请先调用SetDevice方法");

            // When the port is closed, it is opened just for this write and then closed through
            // CloseCom, which first waits on the busy flags.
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

        /// <summary>
        /// 归零设备
        /// </summary>
        public virtual void SetScaleZero()
        {
            Write(new Byte[] { 0x5A });
        }

        /// <summary>
        /// 去皮
        /// </summary>
        public virtual void SetScaleTare()
        {
            // When net plus tare from the last frame is positive, sends 0x1B 0x02 0x01 followed by
            // that sum as four big-endian bytes. For example, 1200 + 300 = 1500 gives 1B 02 01 00
            // 00 05 DC. Otherwise it sends 0x1B 0x02 0x00.
            if (_NetWeight + _TareWeight > 0)
            {
                Byte[] _b1 = new Byte[] { 0x1B, 0x02, 0x01 };
                Byte[] _b2 = Integer2byte(_NetWeight + _TareWeight, 8);
                Byte[] _bll = new byte[_b1.Length + _b2.Length];
                _b1.CopyTo(_bll, 0);
                _b2.CopyTo(_bll, _b1.Length);
                Write(_bll);
            }
            else
            {
                Write(new Byte[] { 0x1B, 0x02, 0x00 });
            }
        }


        /// <summary>
        /// 设置超时
        /// </summary>
        /// <param name="timeout"></param>
        public virtual void SetTimeout(int timeout)
        {
            PortTimeout = timeout;
        }

        public virtual void SetDelaytime(int delaytime)
        {
            Delaytime = delaytime;
        }

        /// <summary>
        /// 整形转换字节
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private byte[] Integer2byte(int b, int count)
        {
            // Formats the value as uppercase hex, left-pads it to count digits or drops leading
            // digits beyond count, then turns each digit pair into one byte. For example, 1500
            // gives "5DC", then "05DC", then "000005DC" for count 8, which is 00 00 05 DC. With an
            // odd count, the last digit has no pair and is dropped.
            string s10 = "";
            
            string s16 = b.ToString("X");
            if (s16.Length % 2 == 1)
            {
                s16 = "0" + s16;
            }
            s10 = s16.ToUpper();
            StringBuilder sb = new StringBuilder(s10);

            if (count > s10.Length)
            {
                for (int i = 0; i < count - s10.Length; i++)
                {
                    sb.Insert(0, "0");
                }
            }
            else
            {
                sb.Remove(0, s10.Length - count);
            }
            string s = sb.ToString();
            byte[] data = new byte[s.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            return data;
        }
        #endregion
    }
}
