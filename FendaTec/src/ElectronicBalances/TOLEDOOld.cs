/*
 * Reads weights from a scale on a 9600-baud, odd-parity, 7-data-bit serial port and reports each
 * changed reading through Listener, rounded to a whole number but not scaled. GetWeightLoop calls
 * Init to create the static port from the cached scale JSON, opens it, sends a fixed five-byte
 * request once and attaches a DataReceived handler that cuts out a frame between characters 2 and
 * 3. CloseCom uses the Initing, Opening, Listening and Closing flags to wait for setup and any
 * running handler before it closes the port shared by all instances.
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
    class TOLEDOOld : ElectronicBalanceBlz
    {
        private ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These flags are shared by CloseCom on the calling thread and the DataReceived handler on
        /// the SerialPort's thread.
        /// </summary>
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        /// <summary>
        /// The handler reads this field each time it runs, so it works with whatever port the
        /// latest Init stored.
        /// </summary>
        public static SerialPort _SerialPort;

        /// <summary>
        /// Pumps messages with DoEvents until Init and the open step finish, sets Closing so later
        /// handler runs return, waits for Listening to clear, then closes and disposes the port if
        /// it is open.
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
                // Captured by the handler, so a weight is reported only when its text differs from
                // the last one sent.
                string sscache = "";
                try
                {
                    logger.Info("case TOLEDO");
                    // The open and the request share one try block, so if opening fails, the
                    // request is not sent; the error is only logged.
                    if (!_SerialPort.IsOpen)
                        _SerialPort.Open();

                    //发送称重请求
                    byte[] requsetBytes = new byte[5] { 0x04, 0x02, 0x31, 0x30, 0x03 };
                    // Sent once per GetWeightLoop call, not once per reading.
                    _SerialPort.Write(requsetBytes, 0, requsetBytes.Length);
                }
                catch (Exception ex)
                {
                    logger.Error("TOLEDO open err", ex);
                }
                Opening = false;
                // Raised once 64 bytes are buffered, on a thread the SerialPort supplies.
                _SerialPort.DataReceived += (sender, args) =>
                {
                    // Checked outside the try, so a run during closing returns without touching
                    // Listening.
                    if (Closing)
                        return;
                    try
                    {
                        Listening = true;
                        //读取称重器的数据
                        byte[] bytesRead = new byte[64];
                        // The pause lets the reply arrive before up to 64 bytes are read; slots
                        // the read does not fill stay zero.
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(bytesRead, 0, 64);
                        string str = System.Text.Encoding.Default.GetString(bytesRead);
                        // The frame starts at the first character 2, and the search for character
                        // 3 begins at that same position. If no character 2 is found, that start
                        // is -1, IndexOf throws, and the outer catch logs the error.
                        int index = str.IndexOf(Convert.ToChar(2));
                        int index1 = str.IndexOf(Convert.ToChar(3),index);
                        // A block is used only when a character 3 comes after the character 2 and
                        // the character 2 starts before position 41; any other block is ignored
                        // without logging.
                        if (index < index1 && index < 41 && index1 < 65)
                        {
                            // If fewer than 26 characters remain after the start marker, Substring
                            // throws and the outer catch logs the error.
                            string weghtall = str.Substring(index, 26);
                            //获取重量
                            try
                            {
                                // Example: a slice whose characters 6 to 10 are " 12.4" parses as
                                // 12.4 in the current culture and is reported as "12"; the value
                                // is rounded to the nearest whole number and not multiplied.
                                string weght = weghtall.Substring(6, 5);
                                weght = Convert.ToInt32(Convert.ToDouble(weght)).ToString();
                                // Parse failures inside this try are logged as "TOLEDO err" and
                                // the frame is dropped.
                                if (!weght.Equals(sscache))
                                {
                                    sscache = weght;
                                    if (Listener != null) Listener(weght);
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error("TOLEDO err", ex);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case TOLEDO", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }

        /// <summary>
        /// Builds a new, unopened port from the port member of the cached scale JSON, closing any
        /// open one first. It returns true only when that name is not empty; an exception is logged
        /// and gives false.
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
                    // The frame settings are 9600 baud, odd parity, 7 data bits and one stop bit.
                    _SerialPort = new SerialPort(heighB, 9600, Parity.Odd, 7, StopBits.One);
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // Events fire at 64 buffered bytes, the same size the handler reads.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    bo = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("TOLEDO init err", ex);
            }
            Initing = false;
            return bo;
        }
        /// <summary>
        /// The OpenCom and WriteCom overrides are empty; the only request is the one written in
        /// GetWeightLoop.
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
