/*
 * Reads weights from a scale over a 9600-baud serial port without sending a request, and reports
 * each changed value, multiplied by 1000 and rounded, through Listener. GetWeightLoop builds and
 * opens the port through Init, then attaches a DataReceived handler that reads 40 bytes, finds an
 * '=' and decodes the seven characters after it in reverse order. CloseCom uses the Initing,
 * Opening, Listening and Closing flags to wait until setup and any running handler are done before
 * closing the static port shared by all instances.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    class G360Old : ElectronicBalanceBlz
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These flags pass state between CloseCom on the calling thread and the DataReceived
        /// handler on the SerialPort's thread.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        /// <summary>
        /// The handler reads this field each time it runs, so it always works with the port the
        /// latest Init stored.
        /// </summary>
        public static SerialPort _SerialPort;

        /// <summary>
        /// Pumps messages with DoEvents until Init and the open step finish, sets Closing so new
        /// handler runs return early, waits for Listening to clear, then closes and disposes the
        /// port if it is open.
        /// </summary>
        public override void CloseCom()
        {
            if (Closing)
                return;
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }

            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    Application.DoEvents();
                }
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    _SerialPort.Dispose();
                }
            }
            Closing = false;
        }

        public override void GetWeightLoop()
        {
            // When Init returns false, no port is opened and no handler is attached.
            if (Init())
            {
                Opening = true;
                string sBuffer = "";
                // sBuffer and sscache are captured by the handler, so the last raw block and the
                // last reported weight carry over between events.
                string sscache = "";
                logger.Info("case G360");
                try
                {
                    if (!_SerialPort.IsOpen)
                        _SerialPort.Open();
                }
                catch (Exception ex)
                {
                    logger.Error("G360 open err", ex);
                }
                Opening = false;
                // Raised once 64 bytes are buffered; an open failure above only logs, and the
                // handler is attached regardless.
                _SerialPort.DataReceived += (sender, args) =>
                {
                    try
                    {
                        if (Closing)
                            return;
                        Listening = true;
                        //读取称重器的数据
                        byte[] bytesRead = new byte[40];
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(bytesRead, 0, 40);
                        string str = System.Text.Encoding.Default.GetString(bytesRead);
                        // An identical block is skipped, so it is neither logged nor parsed again.
                        if (!sBuffer.Equals(str))
                        {
                            sBuffer = str;
                            logger.Info(str);
                            //获取重量
                            int indx = str.IndexOf("=");
                            // Example: "051.000" after the '=' is reversed to "000.150", which
                            // parses as 0.15 in the current culture and is reported as "150".
                            string weght = new string(str.Substring(indx + 1, 7).ToCharArray().Reverse().ToArray());
                            weght = Convert.ToInt32(Convert.ToDouble(weght) * 1000).ToString();
                            if (!weght.Equals(sscache))
                            {
                                sscache = weght;
                                // Only the Listener call is guarded here; parse errors above fall
                                // through to the outer catch.
                                try
                                {
                                    if (Listener != null) Listener(weght);
                                }
                                catch (Exception ex)
                                {
                                    logger.Error("G360 err", ex);
                                }
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case G360", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }
        /// <summary>
        /// Creates a new, unopened 9600-baud port from the port member of the cached scale JSON,
        /// closing any open one first. It returns true only when the name is not empty; exceptions
        /// are logged and give false.
        /// </summary>
        public bool Init()
        {
            Initing = true;
            bool bo = false;
            try
            {
                dynamic java = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
                string heighB = java.port;
                if (!string.IsNullOrEmpty(heighB))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                    _SerialPort = new SerialPort(heighB, 9600);
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // Sets the 64-byte trigger for DataReceived, larger than the 40-byte read in
                    // the handler.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    bo = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("G360 init err", ex);
            }
            Initing = false;
            return bo;
        }
        /// <summary>
        /// The OpenCom and WriteCom overrides are empty; all port work happens in GetWeightLoop.
        /// </summary>
        public override void OpenCom()
        {
        }
        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] str)
        {
        }
    }
}
