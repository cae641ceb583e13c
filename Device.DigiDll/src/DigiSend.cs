/*
 * Wraps a native scale library called through P/Invoke. SetDevice probes the device with one read
 * and sets the polling interval. GetWeightLoop starts a background task that keeps calling
 * GetWeight and hands each result to Listener, and CloseCom stops that task through the shared
 * CancellationTokenSource. GetWeight reads a 50-byte buffer, and ResolveData turns two 7-character
 * numeric fields and a status byte into an anonymous object. _Interval is shared with the running
 * loop, so a later SetDevice changes the next sleep.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Device.DigiDll
{
    /// <summary>
    /// DigiSend 类描述
    /// </summary>
    public class DigiSend
    {
        #region OnData get 委托
        /// <summary>
        /// Runs on the polling task's thread, not the caller's, and receives either the weight
        /// object or null when a read or parse fails.
        /// </summary>
        private Action<object> _Listener;
        /// <summary>
        /// 称重数据回调接口
        /// </summary>
        public Action<object> Listener
        {
            set { _Listener = value; }
            get { return _Listener; }
        } 
        #endregion
        private Thread threadScale = null;
        private  volatile bool quitFlag = false;

        /// <summary>
        /// Polling delay in milliseconds, written by SetDevice and read on every loop iteration.
        /// </summary>
        private int _Interval = 50;
        /// <summary>
        /// 初始化称重设备并设置轮询时间 ms
        /// </summary>
        /// <param name="port"> 称重连接串口端口 </param>
        /// <param name="baudrate"></param>
        /// <param name="parity"></param>
        /// <param name="databits"></param>
        /// <param name="stopbite"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public virtual Boolean SetDevice(String port, String baudrate, String parity, String databits, String stopbite, String interval) {
            var result = false;
            try
            {
                byte[] sbweightBytes = new byte[50];

                // Only return code 0xf0 counts as success, the same test GetWeight uses; the
                // buffer contents are not used here.
                int byInitResult = DigiUtils.read_standard_stdcall(sbweightBytes);
                if (byInitResult == 0xf0) result = true;
                // 最小 50ms
                if (!int.TryParse(interval,out _Interval)) _Interval = 50;
                if (_Interval < 50) _Interval = 50;
            }
            catch (Exception e) { Trace.TraceError("SetDevice err", e); }
            return result;
        }

        /// <summary>
        /// 称重关闭
        /// </summary>
        public virtual void CloseCom()
        {
            // With no loop started, cts is null and nothing happens. Cancelling takes effect at
            // the loop's next token check, so one more read and callback can still occur.
            if (cts != null)
            {
                cts.Cancel();
            }
        }

        private CancellationTokenSource cts = null;

        /// <summary>
        /// 称重线程计量 获取数据 ，调用回调接口返回数据
        /// </summary>
        public virtual void GetWeightLoop()
        {
            // An earlier loop is cancelled first, and each task keeps its own token, so only one
            // polling task runs.
            CloseCom();
            cts = new CancellationTokenSource();
            var token = cts.Token;
            // Passing the token to the Task constructor as well means a token already cancelled
            // before Start leaves the task cancelled without running.
            var task = new Task(() => WeightThread(token), token);
            task.Start();
        }

        private void WeightThread(CancellationToken token)
        {
            while (true)
            {
                
                // Cancellation ends the loop by throwing OperationCanceledException, which marks
                // the task cancelled; nothing awaits it.
                token.ThrowIfCancellationRequested();
                // The listener runs synchronously, so a slow handler makes each cycle longer than
                // _Interval.
                if (_Listener != null) _Listener(GetWeight());
                Thread.Sleep(_Interval);  //称重间隔时间
                              
            }
        }
       
        /// <summary>
        /// 返回对象   
        ///   wt    - 主重量
        ///   swt   - 副重量
        ///   lsg   - 多量程状态 0 /1
        ///   cs_id - 过载状态   0 /1
        ///   brand - 秤型号
        /// </summary>
        /// <returns></returns>
        public object GetWeight()
        {
            byte[] sbweightBytes = new byte[50];

            int weightReadResult = 0;
            try
            {
                weightReadResult = DigiUtils.read_standard_stdcall(sbweightBytes);

                // Any other code gives null, and the loop still passes that null to the listener.
                if (weightReadResult != 0xf0)
                {
                    Trace.TraceError("GetWeight result 0xf0");
                    return null;
                }

                return ResolveData(sbweightBytes);
            }
            catch (Exception e) { Trace.TraceError("GetWeight err", e); }
            return null;
        }

        /// <summary>
        /// 置皮
        /// </summary>
        public void SetScaleTare()
        {
            // The result codes from tare and from zero are not checked.
            int setTareResult = DigiUtils.send_tare_stdcall("");
        }

        public void SetScaleZero()
        {
            int setResult = DigiUtils.send_zero_stdcall();
        }

        private object ResolveData(byte[] bytesweight)
        {
            string weightStringMain, weightStringSlave;
            // Byte 0 is the status byte. The main weight is text in bytes 1–7 and the secondary
            // weight in bytes 9–15, decoded with the process's default encoding.
            weightStringMain = System.Text.Encoding.Default.GetString(bytesweight, 1, 7);
            weightStringSlave = System.Text.Encoding.Default.GetString(bytesweight, 9, 7);               //从下标9 转出 7byte 的字符串
            // 主值
            double weightMain;
            // Parsing uses the current culture, and if either field fails to parse the whole
            // result is null.
            if (!double.TryParse(weightStringMain, out weightMain))
                return null;
            // 副值
            double weightSlave;
            if (!double.TryParse(weightStringSlave, out weightSlave))
                return null;

            // Both values are scaled by 1000, so the text " 1.250" becomes the string "1250".
            double weightResult = weightMain * 1000;
            double weightSlaveResult = weightSlave * 1000;

            weightStringMain = weightResult + "";
            weightStringSlave = weightSlaveResult + "";
            
            byte status1 = bytesweight[0];
            // Bit 0 is multi-range, bit 1 is stable and bit 2 is overload. For example, status
            // 0x05 gives lsg "1", stable false and cs_id "1". Stability only reaches the debug
            // output.
            String lsg = (status1 & 0x01) != 0 ? "1" : "0";                     //多量程
            bool conStable = (status1 & 0x02) != 0 ? true : false;             //重量稳定
            String conOverCap = (status1 & 0x04) != 0 ? "1" : "0";            //称重过载

            Debug.WriteLine(lsg + ", " + conStable + "," + conOverCap);
            return new 
            { 
                wt = weightStringMain,
                swt =weightStringSlave,             
                lsg =lsg,           //多量程
                cs_id = conOverCap,        //过载
                brand = "Digi",
            };   
        }


        private delegate void handleShowWeight(byte[] bytes_weight);
    }



    /// <summary>
    /// Each entry point is declared against two native libraries, loaded from paths relative to a
    /// Library folder; DigiSend calls only the _stdcall-suffixed declarations.
    /// </summary>
    class DigiUtils
    {
        [DllImport("Library\\Digi\\pos_ad_dll.dll", EntryPoint = "read_standard", CharSet = CharSet.Ansi)]
        public static extern int read_standard(byte[] sbweight);
        [DllImport("Library\\Digi\\pos_ad_dll_stdcall.dll", EntryPoint = "read_standard", CharSet = CharSet.Ansi)]
        public static extern int read_standard_stdcall(byte[] sbweight);
        [DllImport("Library\\Digi\\pos_ad_dll.dll", EntryPoint = "PrintText", CharSet = CharSet.Ansi)]
        public static extern int PrintText(string arg0, int arg1);
        [DllImport("Library\\Digi\\pos_ad_dll_stdcall.dll", EntryPoint = "PrintText", CharSet = CharSet.Ansi)]
        public static extern int PrintText_stdcall(string arg0, int arg1);
        [DllImport("Library\\Digi\\pos_ad_dll_stdcall.dll", EntryPoint = "PrintBitmap", CharSet = CharSet.Ansi)]
        public static extern int PrintBitmap_stdcall(string arg0);

        [DllImport("Library\\Digi\\pos_ad_dll.dll", EntryPoint = "send_zero", CharSet = CharSet.Ansi)]
        public static extern int send_zero();
        [DllImport("Library\\Digi\\pos_ad_dll_stdcall.dll", EntryPoint = "send_zero", CharSet = CharSet.Ansi)]
        public static extern int send_zero_stdcall();

        [DllImport("Library\\Digi\\pos_ad_dll.dll", EntryPoint = "send_tare", CharSet = CharSet.Ansi)]
        public static extern int send_tare(string arg0);
        [DllImport("Library\\Digi\\pos_ad_dll_stdcall.dll", EntryPoint = "send_tare", CharSet = CharSet.Ansi)]
        public static extern int send_tare_stdcall(string arg0);
    }

   
}
