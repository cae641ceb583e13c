/*
 * Polls a scale for its weight on a background task. Each cycle sends a one-byte request over a
 * per-instance serial port, reads a 26-byte reply, decodes it and hands Listener the result, or
 * null on failure. SetDevice must run first to build and test the port and to fix the polling
 * interval. GetWeightLoop stops any earlier loop through CloseCom and starts a new one; CloseCom
 * cancels the loop and closes the port. Read holds a lock so the loop and outside GetWeight calls
 * never interleave their request and reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO.Ports;
using System.Threading;

namespace Device.BARSITDll
{
    public class BARSITSend
    {
        #region 实例值
        /// <summary>
        /// Unlike the static port in BARSIT, each instance owns its own port.
        /// </summary>
        SerialPort _SerialPort = null;
        //这个指令是自定义的， 表示读取这些数据
        byte[] _WeightOrder = new byte[] { 0X13 };
        /// <summary>
        /// 监听器数组对象
        /// </summary>
        private Action<object> _Listener;

        /// <summary>
        /// 监听器数组对象
        /// </summary>
        public Action<object> Listener { get => _Listener; set => _Listener = value; }

        /// <summary>
        /// 读取时间间隔
        /// </summary>
        private int _Interval = 50;
        #endregion

        #region Virtual 虚方法

        /// <summary>
        /// Returns whether the port could be opened. Any exception from parsing or opening is
        /// swallowed and yields false.
        /// </summary>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite,string interval)
        {
            bool setDeviceResult = false;
            try
            {
                //关闭已打开的串口
                if (_SerialPort != null)
                {
                    if (_SerialPort.IsOpen) _SerialPort.Close();
                }

                _SerialPort = new SerialPort(port, Convert.ToInt32(baudrate), (Parity)Enum.Parse(typeof(Parity), parity), Convert.ToInt32(databits), (StopBits)Enum.Parse(typeof(StopBits), stopbite));

                _SerialPort.Open();
                // The port is opened only to test it and then closed again; WeightThread and Read
                // reopen it when needed.
                setDeviceResult = _SerialPort.IsOpen;
                // This 1000 ms timeout bounds each ReadByte in Read, so a scale that sends nothing
                // makes a poll give up rather than hang.
                _SerialPort.ReadTimeout = 1000;
                _SerialPort.Close();
                //时间间隔
                if (!int.TryParse(interval, out _Interval)) _Interval = 50;
                // The interval defaults to 50 ms when the text is not an integer and is never
                // below 50; for example "20" becomes 50 and "200" stays 200. An exception earlier
                // in the try skips this and keeps the old interval.
                if (_Interval < 50) _Interval = 50;
            }
            catch(Exception)
            {

            }
            return setDeviceResult;
        }
        /// <summary>
        /// 关闭串口
        /// </summary>
        public virtual void CloseCom()
        {
            // Cancelling only flags the token; the loop stops at its next check, after the current
            // poll and sleep.
            if (cts != null)
            {
                cts.Cancel();
            }
            if (_SerialPort != null)
            {
                _SerialPort.Close();
            }
        }

        /// <summary>
        /// 获取重量(启动监听线程)
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // Stopping any previous loop first leaves one polling task per instance. It also
            // closes the port, which WeightThread reopens.
            CloseCom();
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            // The token is also passed to Task, so a cancel that comes before the task starts
            // keeps it from running.
            task = new Task(() => WeightThread(token), token);
            task.Start();
        }

        private void WeightThread(CancellationToken token)
        {
            // This exception faults the task instead of reaching the caller of GetWeightLoop,
            // which does not wait for it.
            if (_SerialPort == null) throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            if (!_SerialPort.IsOpen) _SerialPort.Open();
            while (true)
            {
                // Cancellation ends the loop by throwing OperationCanceledException, which
                // finishes the task as cancelled because the token matches.
                token.ThrowIfCancellationRequested();
                //发送读取重量值指令
                Listener?.Invoke(GetWeight());
                // The interval is the pause after each poll, so one cycle lasts the interval plus
                // however long Read waits for the reply.
                Thread.Sleep(_Interval);
            }
        }
        #endregion

        /// <summary>
        /// 只管读数据，安全优先，读取失败时返回null
        /// </summary>
        /// <returns></returns>
        public object GetWeight()
        {
            object response;
            // Read already catches its own errors; this catch is a second guard, so Listener gets
            // null rather than the loop seeing an exception.
            try
            {
                response = Read();
            }
            catch (Exception)
            {
                response = null;
            }
            return response;
        }

        /// <summary>
        /// 解析读取到的数据
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private object ResolveData(byte[] buffer)
        {
            // ASCII decoding gives one char per byte, so string indexes equal byte offsets; bytes
            // above 0x7F become '?', so the status byte is read from the raw buffer instead.
            string revMsg = Encoding.ASCII.GetString(buffer);

            // With Read's 26-byte reply the check below passes only when the first 0x01 is at
            // index 0; any later position overruns the string, and Read's catch returns null.
            int header = revMsg.IndexOf(Convert.ToChar(0x01));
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
                string weight = revMsg.Substring(header + 2, 8);//缓冲区有981.2673412
                // Bytes 2 to 9 hold the total. For example "  12.345" parses to 12.345 and becomes
                // "12345"; Convert.ToInt32 rounds rather than truncates.
                weight = Convert.ToInt32(Convert.ToDouble(weight) * 1000).ToString();
                int status = Convert.ToInt32(buffer[13 + header]);
                // Bit 0 of the status sets isstable and bit 3 sets zero_point; for example status
                // 0x09 gives "1" for both.
                string isstable = ((status & 0x01) == 0x01) ? "1" : "0";  //原始状态 0和1所以状态只有两个
                string zero_point = ((status & 0x08) >> 3) == 1 ? "1" : "0"; //归0状态 0和1所以状态只有两个

                // When bit 1 is set (status 0x03, say), weight and total become "0", isstable
                // becomes "2" and the scaled total moves to symbol.
                if (((status & 0x02) >> 1) == 1)
                { // 称台超载
                    string tar = "0";
                    string res = "0";
                    isstable = "2";
                    string no = weight.ToString();
                    return new
                    {
                        weight = tar,
                        total = res,
                        symbol = no,
                        isstable = isstable,
                        type = "BARSIT"
                    };
                }

                // The signed weight is the 7 characters from offset 14; a field starting with
                // neither a space nor a minus sign falls through to null.
                string wtinfo = revMsg.Substring(revMsg.IndexOf(Convert.ToChar(0x01)) + 14, 7);
                if (wtinfo.StartsWith(" ") || wtinfo.StartsWith("-"))//  -03513
                {
                    if (wtinfo.StartsWith("-"))
                    {
                        // Example: "-  0.45" becomes "-450". In this branch symbol repeats the
                        // total instead of carrying zero_point.
                        wtinfo = wtinfo.Replace("-", "").ToString();
                        return new
                        {
                            weight = "-" + Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString(),
                            total = weight,
                            isstable = isstable,//0不稳定
                            symbol = weight,
                            type = "BARSIT"
                        };
                    }
                    else
                    {
                        // For a positive weight, symbol carries the zero flag, "1" or "0".
                        return new
                        {
                            weight = Convert.ToInt32(Convert.ToDouble(wtinfo) * 1000).ToString(),
                            total = weight,
                            isstable = isstable,//0不稳定
                            symbol = zero_point,
                            type = "BARSIT"
                        };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 读取重量数据
        /// </summary>
        /// <returns></returns>
        private object Read()
        {
            lock (obj)
            {
                try
                {
                    if (_SerialPort != null)
                    {
                        if (!_SerialPort.IsOpen) _SerialPort.Open();
                        //告诉中转站发送协议，请求数据。
                        _SerialPort.DiscardInBuffer();
                        // Stale input is discarded just before the request, so the bytes read next
                        // belong to this reply.
                        _SerialPort.Write(_WeightOrder, 0, _WeightOrder.Length);
                        List<byte> res = new List<byte>();
                        //尾数为0x04,个数为26
                        do
                        {
                            // Reading stops at the first 0x04 or at 26 bytes, whichever comes
                            // first; the 26th byte need not be 0x04, because ResolveData checks
                            // it.
                            res.Add((byte)_SerialPort.ReadByte());
                        } while (res[res.Count - 1] != 4 && res.Count < 26);

                        // Only an exactly 26-byte read passes. A reply that hits 0x04 sooner makes
                        // the count negative, which throws, and the catch below returns null.
                        res.RemoveRange(0, res.Count - 26);
                        return ResolveData(res.ToArray());
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// These fixed command bytes are sent as they are by SetScaleTare and SetScaleZero.
        /// </summary>
        private byte[] tareOrder = new byte[] { 0X7E, 0X00, 0XE5, 0X9B, 0X7F };
        private byte[] zeroOrder = new byte[] { 0X7E, 0X00, 0XE4, 0X9A, 0X7F };

        /// <summary>
        /// Writes the tare command, opening the port and closing it afterwards when it is not
        /// already open.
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
        /// Follows the same pattern as SetScaleTare with the zero command; when no port is set,
        /// both do nothing.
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

        /// <summary>
        /// 监听常数
        /// </summary>
        private CancellationTokenSource cts = null;
        private Task task = null;
        /// <summary>
        /// 线程锁
        /// 同一时间只能执行Read()中的代码，不允许线程间串在一起读
        /// </summary>
        private object obj = new object();
    }
}
