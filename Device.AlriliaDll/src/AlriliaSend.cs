/*
 * Polls a weighing device over a serial port. SetDevice builds the port from string settings,
 * opens it once as a test, closes it again and stores a polling interval. GetWeightLoop starts a
 * background task that reopens the port and, after each interval, passes GetWeight's result to
 * Listener. Each read sends a one-byte request, collects an 11-byte reply and parses six of its
 * characters as a number scaled by 1000. Failures come back as null, and SetDevice must run before
 * the loop starts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Device.AlriliaDll
{
    public class AlriliaSend
    {
        private SerialPort _SerialPort = null;     //串口通信对象

        private byte[] _WeightOrder = new byte[] { 0x50 };      //读重指令

        private Action<object> _Listener;

        /// <summary>
        /// 当存在时间间隔时重量通过此监听后的信息处理器返回
        /// </summary>
        public Action<object> Listener
        {
            get { return _Listener; }

            set { _Listener = value; }
        }

        /// <summary>
        /// Delay in milliseconds between polls. SetDevice uses 50 when the text does not parse and
        /// raises anything lower to 50, so both "20" and "abc" give 50.
        /// </summary>
        private int _Interval = 50;                // 间隔测重时间

        /// <summary>
        /// 设置设备 并打开
        /// </summary>
        /// <param name="port">端口号</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">奇偶校验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <returns></returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            bool result = false;
            try
            {
                if (_SerialPort != null)
                {
                    if (_SerialPort.IsOpen) //如果打开状态，则先关闭一下
                        _SerialPort.Close();
                }
                // Parity and stop bits are parsed by enum name, so the strings must match member
                // names such as "None" or "One". Bad input throws and is caught below, which
                // leaves result false and the interval unchanged.
                _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));
                _SerialPort.Open();      //打开串口
                result = _SerialPort.IsOpen;               //获取串口状态
                _SerialPort.ReadTimeout = 1000;
                // The port is only opened here as a test. WeightThread and Read reopen it when
                // needed, and they keep the 1000 ms ReadTimeout set on this object.
                _SerialPort.Close();     //关闭串口

                if (!int.TryParse(interval, out _Interval)) _Interval = 50;
                if (_Interval < 50) _Interval = 50;
            }
            catch (Exception e) { Trace.TraceError("SetDevice err", e); }
            return result;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public virtual void CloseCom()
        {
            if (cts != null)
            {
                cts.Cancel();
            }
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
        }

        CancellationTokenSource cts = null;
        public virtual void GetWeightLoop()
        {
            // Cancels any earlier loop and closes the port before a new token source replaces the
            // old one.
            CloseCom();
            cts = new CancellationTokenSource();
            var token = cts.Token;
            Task task = new Task(() => WeightThread(token), token);
            task.Start();
        }
        private void WeightThread(CancellationToken token)
        {
            if (_SerialPort == null) throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            if (!_SerialPort.IsOpen) _SerialPort.Open();
            while (true)
            {
                // Cancellation ends the task by throwing. It is checked once per cycle here and
                // again before each byte in Read.
                token.ThrowIfCancellationRequested();
                Listener?.Invoke(GetWeight());
                Thread.Sleep(_Interval);
            }
        }

        public object GetWeight()
        {
            try
            {
                return Read();
            }
            catch (Exception e) { Trace.TraceError("GetWeight err", e); }
            return null;
        }

        /// <summary>
        /// 处理weight 代理委托
        /// </summary>
        /// <param name="bytes_weight"></param>
        private delegate void handleShowWeight(byte[] bytes_weight);

        /// <summary>
        /// 处理weight 数据返回二元结果
        /// </summary>
        /// <param name="bytesweight"></param>
        /// <returns></returns>
        private object ResolveData(byte[] bytesweight)
        {
            //ASCII Hex + count 公斤
            var str_network = Encoding.Default.GetString(bytesweight, 2, 6);
            double i;
            // Text that does not parse gives null. For example, "1.250" parses to 1.25 and becomes
            // "1250".
            if (!Double.TryParse(str_network, out i)) return null;
            str_network = (i*1000).ToString()??"";
            return new { NetworkWeight = str_network, Id = "Alrilia"};
        }

        object obj = new object();
        /// <summary>
        /// 读取重量
        /// </summary>
        private object Read()
        {
            // The lock keeps each request and its reply together, so a direct GetWeight call and
            // the loop cannot interleave bytes on the port.
            lock (obj)
            {
                try
                {
                    if (_SerialPort != null)
                    {
                        if (!_SerialPort.IsOpen) _SerialPort.Open();
                        // Drops stale bytes so that the 11 bytes read next belong to this request.
                        _SerialPort.DiscardInBuffer();
                        _SerialPort.Write(_WeightOrder, 0, _WeightOrder.Length);

                        var weight = new List<byte>();
                        // Each ReadByte blocks for up to ReadTimeout. A timeout or a cancellation
                        // throws, is swallowed below, and gives null.
                        while (weight.Count < 11)
                        {
                            cts?.Token.ThrowIfCancellationRequested();
                            weight.Add((byte)_SerialPort.ReadByte());
                        }

                        return ResolveData(weight.ToArray());
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

    }
}
