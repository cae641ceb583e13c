using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Device.QuanotraOS2XDll
{
    /// <summary>
    /// AClassOS2X DLL类
    /// </summary>
    public class OS2Send
    {
        /// <summary>
        /// Callback that receives every decoded reading as an anonymous object; it may be null, and
        /// then readings are dropped without error.
        /// </summary>
        private Action<Object> _Listener;

        public Action<Object> Listener
        {
            get { return _Listener; }
            set { _Listener = value; }
        }

        private bool Init;
        private string Port;
        private int Baudrate;
        /// <summary>
        /// Kept in a field so the delegate handed to the native library stays reachable; if it were
        /// only a local, the GC could collect it while the DLL still calls it.
        /// </summary>
        private IS1Info is1Info;

        /// <summary>
        /// IS1打开串口
        /// </summary>
        /// <param name="CommName"></param>
        /// <param name="BaudRate"></param>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__Open", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static bool __Open(string CommName, int BaudRate);

        /// <summary>
        /// IS1关闭串口
        /// </summary>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__Close")]
        public extern static bool __Close();

        /// <summary>
        /// 获取IS1重量
        /// </summary>
        /// <param name="ret">成功与否</param>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__GetWeightEx", CharSet = CharSet.Ansi, SetLastError = false, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static bool __GetWeightEx(StringBuilder ret);

        /// <summary>
        /// IS1置零
        /// 仅适用于Acan协议之称,RS232,USB,IS1无效
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__Zero")]
        public extern static bool __Zero(string Id);

        /// <summary>
        /// IS1去皮
        /// 仅适用于Acan协议之称,RS232,USB,IS1无效
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__Tare")]
        public extern static bool __Tare(string Id);

        /// <summary>
        /// 读取IS1皮重
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="sTare"></param>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__ReadTare")]
        public extern static bool __ReadTare(string Id, StringBuilder sTare);

        /// <summary>
        /// 注册回调
        /// </summary>
        /// <param name="funcId"></param>
        /// <param name="funcInfo"></param>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__SetCallBackFunc")]
        public extern static void __SetCallBackFunc(String funcId, System.Delegate funcInfo);

        /// <summary>
        /// 枚举连接设备,请调用此方法时,Init参数为False
        /// </summary>
        /// <param name="devs">连接的设备列表</param>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__EnumUsbDeviceStr")]
        public extern static bool __EnumUsbDeviceStr(ref StringBuilder devs);

        /// <summary>
        /// 设置通讯模式
        /// </summary>
        /// <param name="iMode">1=IS1,2=IS2,3=IS2T</param>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__SetCommMode")]
        public extern static bool __SetCommMode(ushort iMode);

        /// <summary>
        /// 设置USB通讯设备
        /// </summary>
        /// <param name="sDev"></param>
        /// <returns></returns>
        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "__SetUsbDeviceStr")]
        public extern static bool __SetUsbDeviceStr(string sDev);

        [DllImport(@"Library\Quanotra\SensorDll.dll", EntryPoint = "GetWeight")]
        public extern static IntPtr GetWeight();

        /// <summary>
        /// IS1信息回调
        /// </summary>
        /// <param name="status">状态</param>
        /// <param name="sign">符号</param>
        /// <param name="Weight">重量</param>
        /// <param name="fUnit">单位</param>
        /// <param name="flag">暂且不明</param>
        public delegate void IS1Info(string status, string sign, string Weight, string fUnit, int flag);

        /// <summary>
        /// 重量回调 只在使用USB或RS232通讯时候激活
        /// </summary>
        /// <param name="NetWeight"></param>
        /// <param name="Tare"></param>
        /// <param name="Grossweight"></param>
        /// <param name="Mode"></param>
        /// <param name="DecimalDigit"></param>
        /// <param name="UnitChar"></param>
        /// <param name="OldAd"></param>
        /// <param name="FilterAd"></param>
        /// <param name="ZeroAd"></param>
        /// <param name="WeightAd"></param>
        /// <param name="flag"></param>
        public delegate void SensorInfo(double NetWeight, double Tare, double Grossweight, int Mode, int DecimalDigit, int UnitChar, int OldAd, int FilterAd, int ZeroAd, int WeightAd, int flag);



        /// <summary>
        /// Poll interval in milliseconds, never below 50 once SetDevice has run.
        /// </summary>
        private int _Interval = 50;

        /// <summary>
        /// 设置串口属性
        /// </summary>
        /// <param name="port">串口名称</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="parity">效验位</param>
        /// <param name="databits">数据位</param>
        /// <param name="stopbite">停止位</param>
        /// <param name="interval">获取重量的间隔时间</param>
        /// <returns>是否成功</returns>        
        public virtual bool SetDevice(string port, string baudrate, string parity, string databits, string stopbite, string interval)
        {
            try
            {
                // A missing or non-numeric interval falls back to 50, and anything under 50 is
                // raised to 50; "20" becomes 50 and "200" stays 200.
                if (!int.TryParse(interval, out _Interval))
                    _Interval = 50;
                if (_Interval < 50)
                    _Interval = 50;
                // Convert.ToInt32 throws on a non-numeric baud rate, which lands in the catch
                // below.
                var baud = Convert.ToInt32(baudrate);
                var open = __Open(port, baud);
                if (open)
                {
                    Port = port;
                    Baudrate = baud;
                    Init = true;
                    return true;
                }
                // A port the library refuses to open returns false and leaves Init unchanged.
                return false;
            }
            catch (Exception e)
            {
                Trace.TraceError("SetDevice err", e);
            }
            // Only an exception reaches here: the device is not open, and Init is left unchanged.
            return false;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public virtual void CloseCom()
        {
            __Close();
            Port = "";
            Baudrate = 0;
        }

        /// <summary>
        /// 循环接收重量信息
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // The library port is closed first and then reopened only after the callback is
            // registered, so that the callback is in place before any data arrives. The port and
            // baud rate of the last SetDevice are kept first, because CloseCom clears them.
            var port = Port;
            var baudrate = Baudrate;
            CloseCom();
            Init = true;
            is1Info = this.GetWeight;

            __SetCallBackFunc("IS1INFO", is1Info);
            var open = __Open(port, baudrate);
        }

        /// <summary>
        /// 回调重量
        /// </summary>
        public void GetWeight(string status, string sign, string Weight, string fUnit, int flag)
        {
            // Called from the native library on each frame; exceptions are caught here so that
            // none of them propagate back into unmanaged code.
            try
            {
                //                UL	上溢 
                //OL	下溢
                //滚动重量
                //S	稳定重量 
                //F	滚动重量
                string wr = status;
                string w, re = "";
                // Status mapping: "F" gives 2, "S" gives 1, "U" gives 0, and any other code stays
                // at the default of 1.
                string state = "1";
                if (wr == "F")
                {
                    state = "2";
                }
                if (wr == "S")
                {
                    state = "1";
                }
                if (wr == "U")
                {
                    state = "0";
                }
                re = Weight;
                w = sign;
                // The sign string is prefixed to the weight text, so "-" and "1.250" give
                // "-1.250".
                w += Weight;

                StringBuilder sb = new StringBuilder(256);
                // Tare is read on every callback with the same fixed id used for tare and zero;
                // the bool result is not checked.
                var dau = __ReadTare("1234", sb);

                Listener?.Invoke(new { res = w, res2 = sb, err = 1, state = state, _Name = "QuanotraOS2" });
            }
            catch (Exception e)
            {
                Trace.TraceError("GetWeight err", e);
            }

        }

        /// <summary>
        /// 去皮
        /// </summary>
        public void SetScaleTare()
        {
            // Requires Init to be set by SetDevice or GetWeightLoop; otherwise it throws.
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }

            // A false result from the library is turned into an exception.
            var res = __Tare("1234");
            if (!res)
            {
                string err = "去皮失败";
                throw new Exception(err);
            }
        }

        /// <summary>
        /// 置零
        /// </summary>
        public void SetScaleZero()
        {
            // Same Init precondition as SetScaleTare.
            if (!Init)
            {
                throw new Exception("设备未初始化,请检查是否调用SetDevice方法");
            }
            var res = __Zero("1234");
            if (!res)
            {
                string err = "置零失败";
                throw new Exception(err);
            }
        }

        /// <summary>
        /// 寄存柜打开柜门
        /// </summary>
        /// <param name="order">开盘口指令</param>
        /// <returns></returns>
        public bool OpenBox(byte[] order)
        {
            // Always returns true and never sends the bytes passed in.
            return true;
        }
    }
}
