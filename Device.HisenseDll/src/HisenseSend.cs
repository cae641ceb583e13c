/*
 * Wraps a native scale library for weight reads, zero and tare commands and opening the cash
 * drawer. SetDevice only parses the polling interval: the port, baud rate and other serial
 * arguments are not used. It then sets Init. GetWeightLoop starts a background task that calls
 * GetWeight every interval and passes each result, or null, to Listener until CloseCom cancels it.
 * Tare, zero and the polling task throw unless Init is set.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace Device.HisenseDll
{
  public  class HisenseSend
    {
 
        /// <summary>
        /// 事件处理
        /// </summary>
        private Action<object> _Listener;
        /// <summary>
        /// Invoked from the background polling task, not the caller's thread, with either the
        /// weight object or null.
        /// </summary>
        public Action<object> Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }
        /// <summary>
        /// Set by SetDevice and GetWeightLoop; CloseCom clears it only when a polling loop had been
        /// started.
        /// </summary>
        private bool Init = false;
        /// <summary>
        /// 称重读取间隔
        /// </summary>
        private int _Interval = 50;
        /// <summary>
        /// 设备操作成功返回码
        /// </summary>
        private const int ERROR_NONE = 240;
        #region DLL引用
        /// <summary>
        /// 此命令向主控板请求读取重量
        /// </summary>
        /// <param name="weight"></param>
        /// <returns></returns>
        [DllImport("Library\\Hisense\\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int read_standard(ref WEIGHT weight);

        /// <summary>
        /// 此命令向主控板发送指令置零
        /// </summary>
        /// <returns></returns>
        [DllImport("Library\\Hisense\\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int send_zero();

        /// <summary>
        /// 此命令向主控板发送指令去皮
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [DllImport("Library\\Hisense\\pos_ad_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int set_tare_bykey(StringBuilder data);

        /// <summary>
        /// 打开钱箱
        /// </summary>
        /// <returns></returns>
        [DllImport("Library\\Hisense\\pos_ad_dll.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenCashDrawerEx();
        #endregion

        /// <summary>
        /// Held by GetWeight so that the polling task and outside callers never run read_standard
        /// at the same time.
        /// </summary>
        private object obj = new object();

        /// <summary>
        /// 定义秤重数据结构
        /// </summary>
        public struct WEIGHT
        {
            /// <summary>
            /// Bit 0 is the zero flag and bit 2 the stable flag, as decoded in GetWeight.
            /// </summary>
            public byte status;
            /// <summary>
            /// Each weight is 7 inline bytes of ASCII decimal text in kilograms; field order and
            /// sizes must match the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.I1)]
            public byte[] net_weight;
            public byte FixSeparator;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.I1)]
            public byte[] tare_weight;

        }

        #region 接口实现

        /// <summary>
        /// 设置设备
        /// </summary>
        /// <param name="port">端口</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">奇偶效验</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <param name="interval">设备取值间隔时间(默认50毫秒)</param>
        /// <returns></returns>
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            try
            {
                // TryParse writes 0 on failure, so the fallback is needed: "abc" gives 50, "20" is
                // raised to 50 by the next check, and "200" stays 200.
                if (!int.TryParse(interval, out _Interval))
                {
                    _Interval = 50;
                }
                if (_Interval < 50)//默认最小操作间隔时间为50毫秒,如果设定小于50,则取值50
                {
                    _Interval = 50;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("SetDevice err", ex);
            }
            Init = true;
            return true;
        }
        private CancellationTokenSource cts;
        private Task task;
        /// <summary>
        /// 关闭设备连接,释放设备资源
        /// </summary>
        public virtual void CloseCom()
        {
            // Cancel only signals the token, so the loop may run one more read and sleep before it
            // stops.
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
                Init = false;
            }

        }
        /// <summary>
        /// 设备获取设备重量循环
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // Cancels any earlier loop first, so repeated calls replace the polling task rather
            // than adding another.
            CloseCom();
            Init = true;
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            // Passing the token means the task never starts its body if it is cancelled before it
            // is scheduled.
            task = new Task(() => { WeightThread(token); }, token);
            task.Start();
        }
        /// <summary>
        /// 获取设备重量,循环发送事件
        /// </summary>
        private void WeightThread(CancellationToken token)
        {
            // Checked once when the task starts; the exception faults the task and is not seen by
            // the caller of GetWeightLoop.
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            while (true)
            {
                // Throws OperationCanceledException, which ends the task in the canceled state;
                // this is the loop's only exit.
                token.ThrowIfCancellationRequested();
                //发送获取的重量事件
                Listener?.Invoke(GetWeight());
                //读取设备时间间隔(默认50毫秒,如果利用当前DLL自动获取重量时)
                Thread.Sleep(_Interval);
            }
        }
        /// <summary>
        /// 获取重量信息
        /// </summary>
        /// <returns></returns>
        public object GetWeight()
        {
            lock (obj)
            {
                try
                {
                    WEIGHT weight = new WEIGHT();
                    // 240 means success; any other code makes GetWeight return null without
                    // logging.
                    int iret = read_standard(ref weight);
                    if (iret == ERROR_NONE)
                    {
                        // Example: status 0x05 gives ZeroState "1" and NetWeighingState "0";
                        // status 0x00 gives "0" and "1". The stable bit is inverted.
                        int iZrriFlag = weight.status & 0x01;    //用于判断是否零位正
                        int iWenDingFlag = ((weight.status & 0x04) >> 2);    //用于判断是否稳定
                        string strZero = (iZrriFlag == 1) ? "1" : "0";
                        string strZheng = (iWenDingFlag == 1) ? "0" : "1";
                        string weightGet = Encoding.ASCII.GetString(weight.net_weight);
                        string TareGet = Encoding.ASCII.GetString(weight.tare_weight);

                        //格式转换,将kg转换为g
                        var wei = Convert.ToInt32(Convert.ToDouble(weightGet) * 1000);
                        var tare = Convert.ToInt32(Convert.ToDouble(TareGet) * 1000);
                        // An anonymous type, so listeners must read these property names by
                        // reflection or dynamic; the names and DataType value are the contract.
                        return new { Weight = wei, Tare = tare, NetWeighingState = strZheng, ZeroState = strZero, DataType = "Hisense" };

                    }
                    return null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("GetWeight err", ex);
                }
                return null;
            }
        }
        /// <summary>
        /// 称重机去皮操作
        /// </summary>
        public void SetScaleTare()
        {
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            // Tare is sent with the text "0.000"; any return other than 240 throws, with a
            // specific message for codes 1, 2, 3 and 5 and the generic one otherwise.
            int iKeyRet = set_tare_bykey(new StringBuilder("0.000"));
            if (iKeyRet != ERROR_NONE)
            {
                string errText = "去皮失败";
                switch (iKeyRet)
                {
                    case 1:
                        errText = "不合法规禁止操作";
                        break;
                    case 2:
                        errText = "欠载";
                        break;
                    case 3:
                        errText = "过载超出去皮范围";
                        break;
                    case 5:
                        errText = "数据处理异常";
                        break;
                    default:
                        break;
                }
                throw new Exception(errText);

            }
        }

        /// <summary>
        /// 秤重机置零操作
        /// </summary>
        public void SetScaleZero()
        {
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            // Any return other than 240 throws; codes 1 to 3 are load or stability refusals, and
            // negative codes are communication or internal failures.
            int iKeyRet = send_zero();
            if (iKeyRet != ERROR_NONE)
            {
                string errText = "置零失败";
                switch (iKeyRet)
                {
                    case 1:
                        errText = "非稳定状态且处于非欠载状态禁止清零";
                        break;
                    case 2:
                        errText = "负载超出去皮范围";
                        break;
                    case 3:
                        errText = "过载超出去皮范围";
                        break;
                    case -1:
                        errText = "异常";
                        break;
                    case -2:
                        errText = "数传通讯异常";
                        break;
                    case -3:
                        errText = "内部函数错误";
                        break;
                    case -8:
                        errText = "连接失败";
                        break;
                    case -9:
                        errText = "数据通讯错误";
                        break;
                    default:
                        break;
                }
                throw new Exception(errText);
            }
        }
        /// <summary>
        /// 打开称重机钱箱
        /// </summary>
        /// <returns></returns>
        public bool OpenBox(byte[] order)
        {
            // Ignores the order argument and the native return value, so this always reports true;
            // note this import uses StdCall, not Cdecl.
            OpenCashDrawerEx();
            return true;
        }
        #endregion
    
    }
}
