/*
 * Holds the state shared by Quanotra's methods: the serial port, the attached receive handler, the
 * callbacks, the status flags that CloseCom and the receive handler use to coordinate, and the
 * settings read by SetDevice and GetWeightLoop.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace Device.QuanotraDll
{
    /// <summary>
    /// 持续监听称重数据
    /// </summary>
    public partial class Quanotra
    {
        public SerialPort _SerialPort;
        /// <summary>
        /// Kept so that GetWeightLoop can detach the handler it attached on an earlier call.
        /// </summary>
        private SerialDataReceivedEventHandler _DataReceivedHandler;
        private Action<object> _Listener;
        private Action<Exception> _ErrorListener;
        /// <summary>
        /// Closing makes the receive handler return early, and CloseCom waits on Listening, Initing
        /// and Opening.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        //停顿时间
        private int _Delaytime = 0;

        /// <summary>
        /// Milliseconds the receive handler sleeps before each Listener call; 0 skips the pause.
        /// </summary>
        public int Delaytime
        {
            get { return _Delaytime; }
            set { _Delaytime = value; }
        }
        //接收字节大小
        private int _ReceivedBytes = 64;

        /// <summary>
        /// Number of bytes per read, also used as the port's receive threshold when SetDevice runs.
        /// </summary>
        public int ReceivedBytes
        {
            get { return _ReceivedBytes; }
            set { _ReceivedBytes = value; }
        }
        //端口等待
        private int _PortTimeout = 5000;

        /// <summary>
        /// Read and write timeout in milliseconds, applied to the port at SetDevice.
        /// </summary>
        public int PortTimeout
        {
            get { return _PortTimeout; }
            set { _PortTimeout = value; }
        }
        /// <summary>
        /// 刷新主界面显示称重数据事件。
        /// </summary>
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
        /// 称重异常通知事件。
        /// </summary>
        public Action<Exception> ErrorListener
        {
            get
            {
                return _ErrorListener;
            }
            set
            {
                _ErrorListener = value;
            }
        }
        private bool _SendProtocolOrder = false;

        /// <summary>
        /// When true, GetWeightLoop resends the init message after opening the port.
        /// </summary>
        public bool SendProtocolOrder
        {
            get { return _SendProtocolOrder; }
            set { _SendProtocolOrder = value; }
        }
    }

}
