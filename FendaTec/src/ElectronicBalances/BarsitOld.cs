/*
 * Reads weights from a scale over a serial port at 4800 baud and reports each new value,
 * multiplied by 1000, as a string through Listener. GetWeightLoop calls Init to build a fresh port
 * from the port member of the cached scale JSON, opens it, sends a one-byte request and attaches a
 * DataReceived handler that parses the frames that arrive. CloseCom works with these methods
 * through the Initing, Opening, Listening and Closing flags: it waits for setup to finish, raises
 * Closing so the handler returns at once, waits for a running handler, then closes the port. The
 * port is static, so every instance of this class uses the same one.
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
    class BARSITOld : ElectronicBalanceBlz
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These flags are read and written across threads: the DataReceived handler runs on a
        /// thread the SerialPort supplies, while CloseCom polls them on the calling thread.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;
        /// <summary>
        /// The handler reads this field each time it runs, so it always works with whichever port
        /// the latest Init stored here.
        /// </summary>
        public static SerialPort _SerialPort;
        public override void CloseCom()
        {
            // A second CloseCom that starts while one is still running, for example one re-entered
            // through DoEvents, returns at once.
            if (Closing)
                return;
            // Application.DoEvents keeps the message loop running while Init or the open step in
            // GetWeightLoop still has its flag set.
            while (Initing)
            {
                Application.DoEvents();
            }
            while (Opening)
            {
                Application.DoEvents();
            }

            // Set before waiting on Listening, so any handler that starts from here on returns
            // without reading.
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    Application.DoEvents();
                }
                // Close and Dispose run only when the port is open; a port that never opened is
                // left as it is.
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
                // Both strings are captured by the handler and kept between events: sBuffer holds
                // the last raw block and sscache the last weight text, so repeats are not
                // reported.
                string sscache = "";
                logger.Info("case BARSIT");
                // A failure to open or write is only logged; the handler below is still attached.
                try
                {
                    if (!_SerialPort.IsOpen)
                        _SerialPort.Open();

                    //发送称重请求
                    byte[] requsetBytes = new byte[1] { 22 };
                    // Sent once per GetWeightLoop call, not once per reading.
                    _SerialPort.Write(requsetBytes, 0, requsetBytes.Length);
                }
                catch (Exception ex)
                {
                    logger.Error("BARSIT open err", ex);
                }
                Opening = false;
                // Raised once at least ReceivedBytesThreshold bytes (64, set in Init) are waiting
                // in the receive buffer.
                _SerialPort.DataReceived += (sender, args) =>
                {
                    // A read that runs past the 5000 ms ReadTimeout is dropped without logging;
                    // any other error, including a malformed frame, is logged and the handler
                    // waits for the next event.
                    try
                    {
                        if (Closing)
                            return;
                        Listening = true;
                        //读取称重器的数据
                        byte[] bytesRead = new byte[64];
                        // The pause lets more of the frame arrive before up to 64 bytes are read;
                        // slots the read does not fill stay zero.
                        System.Threading.Thread.Sleep(100);
                        _SerialPort.Read(bytesRead, 0, 64);

                        string str = System.Text.Encoding.ASCII.GetString(bytesRead);
                        // A block identical to the previous one is skipped without parsing.
                        if (!sBuffer.Equals(str))
                        {
                            sBuffer = str;
                            //获取重量
                            int begingIndex = str.IndexOf(Convert.ToChar(0x1));
                            // A frame is used only when character 0x2 directly follows the first
                            // 0x1 and character 0x4 sits 25 places after that 0x1; an index past
                            // the end throws and is logged by the outer catch.
                            if (str[begingIndex + 1] == Convert.ToChar(0x2))
                            {
                                if (str[begingIndex + 25] == Convert.ToChar(0x4))
                                {
                                    try
                                    {
                                        // The weight text is the seven characters that start 14
                                        // places after the 0x1.
                                        string weght = str.Substring(str.IndexOf(Convert.ToChar(0x1)) + 14, 7);
                                        // Text that starts with any other character is dropped and
                                        // nothing is reported.
                                        if (weght.StartsWith(" ") || weght.StartsWith("-"))
                                        {
                                            if (!weght.Equals(sscache))
                                            {
                                                sscache = weght;
                                                // Example: "- 0.500" loses its hyphen, parses as 0.5
                                                // in the current culture, becomes 500 after the
                                                // multiply and rounding, and is reported as "-500";
                                                // "  1.250" is reported as "1250".
                                                if (weght.StartsWith("-"))
                                                {
                                                    weght = weght.Replace("-", "").ToString();
                                                    logger.Info(weght);
                                                    if (Listener != null) Listener("-" + Convert.ToInt32(Convert.ToDouble(weght) * 1000));
                                                }
                                                else
                                                    if (Listener != null) Listener(Convert.ToInt32(Convert.ToDouble(weght) * 1000).ToString());
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error("BARSIT err", ex);
                                    }
                                }
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case BARSIT", ex);
                    }
                    finally
                    {
                        // Cleared on every path, so a waiting CloseCom can go on.
                        Listening = false;
                    }
                };
            }
        }
        /// <summary>
        /// Left empty; the port is opened in GetWeightLoop.
        /// </summary>
        public override void OpenCom()
        {
        }
        /// <summary>
        /// Reads the cached "scale" entry as JSON and takes its port member. When that name is not
        /// empty, it closes any open port and stores a new, unopened one in the static field. It
        /// returns true only when a port was created; if reading or parsing throws, the error is
        /// logged and it returns false.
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
                    // Only the port name and baud rate are given; parity, data bits and stop bits
                    // keep the SerialPort defaults.
                    _SerialPort = new SerialPort(heighB, 4800);
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // Events fire only after 64 bytes are buffered, which matches the 64-byte read
                    // in the handler.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    bo = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("BARSIT init err", ex);
            }
            Initing = false;
            return bo;
        }

        /// <summary>
        /// Both WriteCom overloads do nothing; the only request is the one written in
        /// GetWeightLoop.
        /// </summary>
        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] str)
        {
        }
    }
}
