/*
 * Polls a scale over a serial port. SetDevice builds the port, sends an init message and a weight
 * request, and closes the port. GetWeightLoop starts a task that reopens the port and, every
 * _Interval milliseconds, passes GetWeight's result, possibly null, to Listener. Each poll writes
 * the weight request and reads a 15-byte frame starting with byte 1 and ending with byte 4:
 * ResolveData turns a good frame into a weight object, and a bad one makes ResetPort resend the
 * commands and empty the input buffer. CloseCom cancels the task and closes the port, and errors
 * are traced and turned into null results.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Device.QuanotraDll
{
    /// <summary>
    /// Acals 用于发送和接收实时数据类 周期只取实时数据
    /// </summary>
    public class QuanotraSend
    {
        private SerialPort _SerialPort = null;
        //初始化指令
        private byte[] initOrder = new byte[] {
            (byte)60, 
            (byte)65,
            (byte)76,
            (byte)62 ,
            (byte)9  //TAB制表符
        };
        //读重量指令
        private byte[] _WeightOrder = new byte[] { 17 };

        //状态发送间隔
        private int _Interval = 50;

        /// <summary>
        /// Cancellation source for the running poll task; null when no loop has been started or
        /// after CloseCom.
        /// </summary>
        private CancellationTokenSource cts = null;
        private Task task = null;
        /// <summary>
        /// 称重指令委托处理程序
        /// </summary>
        /// <param name="bytes_weight"></param>
        private delegate void handleShowWeight(Byte[] bytes_weight);

        /// <summary>
        /// 刷新主界面显示称重数据事件。
        /// </summary>
        private Action<Object> _Listener;
        public Action<Object> Listener
        {
            get
            {
                return _Listener;
            }
            set
            {
                _Listener = value;
            }
        }

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="baudrate">比特率</param>
        /// <param name="parity">校验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns>成功true</returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            bool opened = false;
            try
            {
                if (_SerialPort != null)
                {
                    if (_SerialPort.IsOpen) _SerialPort.Close();
                }

                // Settings text is parsed as in Quanotra.SetDevice; a parse failure is only
                // traced, and the method returns false.
                this._SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                this._SerialPort.Open();
                // Reflects only this open; a failure after it is traced, but the method still
                // returns true.
                opened = _SerialPort.IsOpen;
                this._SerialPort.ReadTimeout = 1000;
                // DataReceived fires once 64 bytes are buffered, more than one 15-byte frame, and
                // the handler then calls ResetPort.
                this._SerialPort.ReceivedBytesThreshold = 64;
                this._SerialPort.DataReceived += new SerialDataReceivedEventHandler(_SerialPort_DataReceived);
                ResetPort(_SerialPort);
                // Left closed; WeightThread or Read opens it again.
                this._SerialPort.Close();
                // Interval text that is not a number falls back to 50, and smaller values are
                // raised to 50: "abc" gives 50, "20" gives 50 and "200" gives 200.
                if (!Int32.TryParse(interval, out _Interval)) _Interval = 50;
                if (_Interval < 50) _Interval = 50;
            }
            catch (Exception ex)
            {
                Trace.TraceError("SetDevice err", ex);
            }

            return opened;
        }

        private void _SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            // Bytes that pile up unread are treated as out of step: the commands are resent and
            // the input is dropped.
            ResetPort(sp);
        }

        private void ResetPort(SerialPort s)
        {
            // Opens a closed port first, so this also works before the port has been opened.
            if (!s.IsOpen) s.Open();
            s.Write(initOrder, 0, initOrder.Length);
            s.Write(_WeightOrder, 0, _WeightOrder.Length);
            // Discarding after the writes clears bytes already queued, so the next read starts on
            // a fresh frame.
            s.DiscardInBuffer();
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        public virtual void CloseCom()
        {
            if (cts != null)
            {
                // The task stops at its next token check; cts is cleared, so Read skips its own
                // cancellation check.
                cts.Cancel();
                cts = null;
            }
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
        }

        #region 初始化
        /// <summary>
        /// 持续获取重量
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // Stops any earlier loop and closes the port first, so WeightThread reopens it.
            CloseCom();
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            task = new Task(() => WeightThread(token), token);
            task.Start();
        }
        private void WeightThread(CancellationToken token)
        {
            // Thrown inside the task, so the caller of GetWeightLoop does not see it.
            if (_SerialPort == null) throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            if (!_SerialPort.IsOpen) _SerialPort.Open();
            while (true)
            {
                // Throws OperationCanceledException with the task's own token, which ends the loop
                // and leaves the task cancelled.
                token.ThrowIfCancellationRequested();
                // Listener receives null whenever a poll fails or its frame is rejected.
                Listener?.Invoke(GetWeight());
                Thread.Sleep(_Interval);
            }
        }
        /// <summary>
        /// 获取重量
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
            }
            return null;
        }
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private object ResolveData(List<Byte> list)
        {
            string weight = Encoding.Default.GetString(list.ToArray());
            // Characters 3 to 9 of the frame hold the weight; for weight text "001.250" the result
            // is "1250".
            string strWeight = weight.Substring(3, 7);

            // Text that does not parse as a number gives null instead of throwing.
            if (Double.TryParse(strWeight, out double abweight))
            {
                strWeight = Convert.ToInt32(abweight * 1000).ToString() ?? "";

                return new
                {
                    Weight = strWeight,
                    Name = "Quanotra"
                };
            }

            return null;
        }
        /// <summary>
        /// 非持续读取
        /// </summary>
        /// <returns></returns>
        private object obj = new object();
        private object Read()
        {
            // The lock keeps a direct GetWeight call and the polling task from interleaving their
            // writes and reads on the port.
            lock (obj)
            {
                try
                {
                    if (_SerialPort != null)
                    {
                        if (!_SerialPort.IsOpen) _SerialPort.Open();
                        // Each poll sends the one-byte weight request, then collects the reply one
                        // byte at a time.
                        _SerialPort.Write(_WeightOrder, 0, _WeightOrder.Length);
                        List<byte> list = new List<byte>();
                        do
                        {
                            // A cancellation thrown here is caught below, so Read returns null and
                            // the loop stops at its own check.
                            if (cts != null) cts.Token.ThrowIfCancellationRequested();
                            // ReadByte waits up to the 1000 ms ReadTimeout set in SetDevice for
                            // each byte; a timeout is caught and yields null.
                            list.Add((byte)_SerialPort.ReadByte());
                        } while (list.Count < 15);
                        // A frame is accepted only if byte 1 is at index 0 and byte 4 at index 14.
                        if (list[0] == 1 && list[14] == 4)
                        {
                            return ResolveData(list.ToList());
                        }
                        else
                        {
                            // A rejected frame resynchronizes the port, and this poll returns
                            // null.
                            ResetPort(_SerialPort);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Read err", ex);
                }
                return null;
            }

        }
        #endregion
    }
}
