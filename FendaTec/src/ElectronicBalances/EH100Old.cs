/*
 * Reads weights from a scale over a serial port at 9600 baud without sending any request, and
 * reports each changed value, multiplied by 1000, through Listener. GetWeightLoop builds the port
 * through Init from the cached scale JSON, opens it and attaches a DataReceived handler that
 * parses each 64-byte read. CloseCom works with the others through the Initing, Opening, Listening
 * and Closing flags, waiting for setup and any running handler before it closes the static port
 * shared by all instances.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    class EH100Old : ElectronicBalanceBlz
    {

        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These flags are shared between the calling thread, which runs CloseCom, and the thread
        /// the SerialPort uses for DataReceived.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        /// <summary>
        /// The handler reads this field each time it runs, so it works with the port the latest
        /// Init stored.
        /// </summary>
        public static SerialPort _SerialPort;

        /// <summary>
        /// Waits with Application.DoEvents until Init and the open step are done, sets Closing so
        /// later handler runs return early, waits for a running handler to clear Listening, then
        /// closes and disposes the port if it is open.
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
            // When Init returns false, nothing is opened or attached.
            if (Init())
            {
                Opening = true;
                // Captured by the handler and kept between events, so a weight is reported only
                // when it differs from the last one sent.
                string sscache = "";
                logger.Info("case EH100");
                // An open failure is only logged; the handler is still attached.
                try
                {
                    if (!_SerialPort.IsOpen)
                        _SerialPort.Open();
                }
                catch (Exception ex)
                {
                    logger.Error("EH100 open err", ex);
                }
                Opening = false;
                _SerialPort.DataReceived += (sender, args) =>
                {
                    try
                    {
                        if (Closing)
                            return;
                        Listening = true;
                        //读取称重器的数据
                        byte[] bytesRead = new byte[64];
                        // The pause lets the frame fill in before up to 64 bytes are read; slots
                        // the read does not fill stay zero.
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(bytesRead, 0, 64);
                        // Decodes with the system's default code page, and every block is parsed,
                        // even one identical to the last.
                        string str = System.Text.Encoding.Default.GetString(bytesRead);

                        //获取重量
                        int begingIndex = str.IndexOf(Convert.ToChar(0x1));

                        // Requires character 0x2 directly after the first 0x1; no end marker is
                        // checked.
                        if (str[begingIndex + 1] == Convert.ToChar(0x2))
                        {
                            try
                            {
                                // Example: seven characters from three places after the 0x1, such
                                // as "  0.125", parse as 0.125 and become "125". The product is
                                // turned into text without rounding, in the current culture's
                                // format.
                                string weght = str.Substring(str.IndexOf(Convert.ToChar(0x1)) + 3, 7);
                                weght = (Convert.ToDouble(weght) * 1000).ToString();
                                // Compared as text, so the same weight in a different format still
                                // counts as a change.
                                if (!weght.Equals(sscache))
                                {
                                    sscache = weght;
                                    if (Listener != null) Listener(weght);
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error("EH100 err", ex);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case EH100", ex);
                    }
                    finally
                    {
                        // Cleared on every path, so CloseCom's wait can end.
                        Listening = false;
                    }
                };
            }
        }

        /// <summary>
        /// Builds a new, unopened 9600-baud port from the port member of the cached scale JSON,
        /// closing any open one first. It returns false when that name is empty, or when reading or
        /// parsing throws, in which case the error is logged.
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
                    // Events fire at 64 buffered bytes, the same size the handler reads.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    bo = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("EH100 init err", ex);
            }
            Initing = false;
            return bo;
        }
        /// <summary>
        /// The WriteCom and OpenCom overrides do nothing; opening happens in GetWeightLoop.
        /// </summary>
        public override void WriteCom()
        {
        }
        public override void WriteCom(byte[] str)
        {
        }
        public override void OpenCom()
        {
        }

    }
}
