/*
 * Reads net and tare weight from a scale through a native library and also sends tare, zero and
 * cash drawer commands to it. SetDevice stores the polling interval and sets the Init flag that
 * the tare, zero and loop paths check. GetWeightLoop cancels any running loop and starts a task
 * that calls GetWeight every interval and hands each result to Listener until CloseCom cancels its
 * token. GetWeight runs one native read under a lock and converts the text weights into integer
 * thousandths.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace Device.TOLEDO_Plus_U2Dll
{
    public class TOLEDO_Plus_U2Send
    {
        /// <summary>
        /// Sequential layout lets the native read fill the fields in declared order: one status
        /// byte, seven ASCII net bytes, one separator byte, then seven ASCII tare bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WEIGHT
        {
            //用于判断电子秤状态
            public byte status;
            //净重字符，单位KG
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.I1)]
            public byte[] net_weight;
            //音节符
            public byte FixSeparator;
            //皮重字符，单位KG
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.I1)]
            public byte[] tare_weight;
        }
        /// <summary>
        /// The three scale entry points are declared cdecl while OpenCashDrawerEx is declared
        /// stdcall, so each must match how the library exports it or the stack is left unbalanced.
        /// </summary>
        [DllImport(@"C:\rendaTor\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "read_standard", SetLastError = false)]
        private static extern int read_standard(ref WEIGHT weight);
        [DllImport(@"C:\rendaTor\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "send_zero", SetLastError = false)]
        private static extern int send_zero();
        [DllImport(@"C:\rendaTor\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "set_tare_bykey", SetLastError = false)]
        private static extern int set_tare_bykey(StringBuilder data);
        [DllImport("C:\\rendaTor\\pos_ad_dll.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenCashDrawerEx")]
        public static extern int OpenCashDrawerEx();

        //处理数据返回
        private Action<object> _Listener;
        public Action<object> Listener { get => _Listener; set => _Listener = value; }

        //设备初始化函数，先初始化好设备在执行其他操作
        
        //设置循环延时，每隔x毫秒请求一次
        private int _Interval = 50;
        ///总开关
        private bool Init = false;

        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            try
            {
                // On parse failure TryParse leaves _Interval at 0, so it is reset here; for
                // example "abc" becomes 50 and "20" is raised to 50 below.
                if (!Int32.TryParse(interval, out _Interval))
                {
                    _Interval = 50;
                }
                if (_Interval < 50)
                {
                    _Interval = 50;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("SetDevice err", ex);
            }

            // Init is set even when the interval text could not be parsed.
            Init = true;
            return true;
        }

        #region 关闭串口
        //关闭串口
        public virtual void CloseCom()
        {
            if (cts != null)
            {
                // Cancel only signals the loop, which stops at its next token check after the
                // current sleep; Init is cleared only when a loop was running.
                cts.Cancel();
                cts = null;
                Init = false;
            }
        }
        #endregion

        #region 固定频率获取重量
        //开线程不断读取重量

        CancellationTokenSource cts;
        //registered task.
        Task task;

        public virtual void GetWeightLoop()
        {
            // Stops any earlier loop so only one polling task reads at a time; Init is set again
            // because CloseCom just cleared it.
            CloseCom();
            Init = true;
            cts = new CancellationTokenSource();
            var token = cts.Token;
            task = new Task(() => WeightThread(token), token);
            task.Start();
        }

        //循环读取重量线程
        private void WeightThread(CancellationToken token)
        {
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            while (true)
            {
                // Throws OperationCanceledException, which ends the task in the canceled state.
                token.ThrowIfCancellationRequested();
                // Listener receives null whenever a read fails or returns a non-success code.
                Listener?.Invoke(GetWeight());
                System.Threading.Thread.Sleep(_Interval);
            }
        }
        #endregion
        #region 单次
        /// <summary>
        /// Serializes native reads between the polling task and any direct caller of GetWeight.
        /// </summary>
        private object obj = new object();
        /// <summary>
        /// 获得重量
        /// </summary>
        public object GetWeight()
        {
            lock (obj)
            {
                try
                {
                    WEIGHT w = new WEIGHT();
                    //标准读
                    if (read_standard(ref w) == 240)
                    {
                        int totest = w.status & 0x01;
                        // Bit 2 is inverted into almosting; for status 0x05 bit 0 gives zeroing
                        // "1" and bit 2 gives almosting "0".
                        int outtest = (w.status & 1 << 2) >> 2;
                        var zeroing = totest == 1 ? "1" : "0";
                        var almosting = outtest == 1 ? "0" : "1";
                        var weight = System.Text.Encoding.ASCII.GetString(w.net_weight);
                        var tare = System.Text.Encoding.ASCII.GetString(w.tare_weight);
                        // Converts kilograms to thousandths, so "1.234" becomes 1234; text that
                        // cannot be parsed throws, is logged below, and yields null.
                        int iweight = Convert.ToInt32(Convert.ToDouble(weight) * 1000);
                        int itare = Convert.ToInt32(Convert.ToDouble(tare) * 1000);
                        return new { weight = iweight, tare = itare, almosting = almosting, zeroing = zeroing, rawcmd = "TOLEDO_Plus_U2" };
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("GetWeight err", ex);
                }
                return null;
            }
        }
        #endregion
        #region 去皮
        public void SetScaleTare()
        {
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            // The tare value is passed to the library as the text "0.000".
            int res = set_tare_bykey(new StringBuilder("0.000"));
            if (res != 240)
            {
                string strerr = "去皮失败";
                // Codes without a case keep the generic failure message.
                switch (res)
                {
                    case 1: strerr = "不合法规禁止操作"; break;
                    case 2: strerr = "欠载"; break;
                    case 3: strerr = "过载超出去皮范围"; break;
                    case 5: strerr = "数据处理异常"; break;
                }
                throw new Exception(strerr);
            }
        }
        #endregion
        #region 清零
        public void SetScaleZero()
        {
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            int res = send_zero();
            if (res != 240)
            {
                string strerr = "置零失败";
                switch (res)
                {
                    case 1: strerr = "非稳定状态且处于非欠载状态禁止清零"; break;
                    case 2: strerr = "负载超出去皮范围"; break;
                    case 3: strerr = "过载超出去皮范围"; break;
                    case -1: strerr = "异常"; break;
                    case -2: strerr = "数传通讯异常"; break;
                    case -3: strerr = "内部函数错误"; break;
                    case -8: strerr = "连接失败"; break;
                    case -9: strerr = "数据通讯错误"; break;
                }
                throw new Exception(strerr);
            }
        }
        #endregion
        #region 打开钱箱
        public bool OpenBox(byte[] order)
        {
            // The native return value is discarded, so this returns true in every case.
            OpenCashDrawerEx();
            return true;
        }
        #endregion
    }
}
