/*
 * Polls a serial balance with a fixed request and turns framed replies into whole-number weights
 * for the inherited Listener. GetWeightLoop builds the shared static port through Init, opens it,
 * sends a five-byte request once, and attaches a DataReceived handler. The handler looks for a
 * frame that starts at byte 2 and ends at byte 3 in each 64-byte read. CloseCom waits on the
 * Initing, Opening and Listening flags and raises Closing so handler runs that begin during
 * closing return.
 */
using log4net;
using System;
using System.IO.Ports;
using System.Reflection;
using FendaTec.Core.Abstract;

namespace FendaTec.ElectronicBalances
{
    internal class TOLEDO : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Shared by all TOLEDO instances; Init replaces it.
        /// </summary>
        public static SerialPort _SerialPort;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void CloseCom()
        {
            if (Closing)
            {
                return;
            }
            while (Initing)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            while (Opening)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
            Closing = false;
        }


        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                string sscache = "";
                try
                {
                    logger.Info("case TOLEDO");
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                   

                    // Sent once after opening. A failed Open skips this write and is only logged,
                    // yet the handler below is still attached.
                    byte[] sendData = { 4, 2, 49, 48, 3 };
                    _SerialPort.Write(sendData, 0, sendData.Length);
                }
                catch (Exception sr)
                {
                    logger.Error("TOLEDO open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    // Checked before the try block, so a run that returns here leaves Listening
                    // untouched.
                    if (Closing) return;
                    try
                    {
                        Listening = true;
                        byte[] sData = new byte[64];
                        // A 150 ms pause lets the reply accumulate before a single read of up to
                        // 64 bytes.
                        System.Threading.Thread.Sleep(150);
                        _SerialPort.Read(sData, 0, 64);
                        string s = System.Text.Encoding.Default.GetString(sData);
                        // The start marker is the first char 2, and the end marker is the first
                        // char 3 at or after it. With no start marker, x is -1, IndexOf with a
                        // negative start throws, and the outer catch logs it.
                        var x = s.IndexOf(Convert.ToChar(2));
                        var y = s.IndexOf(Convert.ToChar(3), x);
                        // Requires an end marker after the start and a start below 41. A missing
                        // end marker gives y = -1, and the block is ignored.
                        if (x < y && x < 41 && y < 65)
                        {
                            // The frame is taken as the 26 characters from the start marker. A
                            // start near the end of the 64-character text makes Substring throw,
                            // and the outer catch logs it.
                            string frameText = s.Substring(x, 26);
                            try
                            {
                                // The weight is characters 6 to 10 of the frame, rounded to a
                                // whole number without scaling. Convert.ToInt32 rounds halves to
                                // even, so " 12.5" becomes 12 and " 13.5" becomes 14.
                                string ss = frameText.Substring(6, 5);
                                ss = Convert.ToInt32(Convert.ToDouble(ss)).ToString() ?? "";
                                // Only a changed whole-number value is logged and passed on.
                                if (!ss.Equals(sscache))
                                {
                                    sscache = ss;
                                    logger.Info("invoke ss =>>" + ss);
                                    Listener?.Invoke(ss);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.Error("TOLEDO err", e);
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
                    finally {
                        Listening = false;
                    }
                };
            }
        }


        /// <summary>
        /// Builds the port from the inherited device settings. Returns false, leaving the field as
        /// it was, when the port name is empty or a setting fails to convert.
        /// </summary>
        public bool Init()
        {
            Initing = true;
            bool portCreated = false;
            try
            {
                string currentPort = device.port;
                if (!string.IsNullOrEmpty(currentPort))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }

                    _SerialPort = new SerialPort(currentPort,
                        Convert.ToInt32(device.baudrate),
                        (Parity)Enum.Parse(typeof(Parity), device.parity),
                        Convert.ToInt32(device.databits),
                        (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // The handler is raised once 64 bytes are buffered, which matches its 64-byte
                    // read.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    portCreated = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("TOLEDO init err", ex);
            }
            Initing = false;
            return portCreated;
        }



        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] str)
        {
            // If Init cannot build a port, the write is skipped.
            if (_SerialPort == null) Init();
            if (_SerialPort == null) return;
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(str, 0, str.Length);
                return;
            }
            // A closed port is opened just for this write and closed again through CloseCom.
            _SerialPort.Open();
            _SerialPort.Write(str, 0, str.Length);
            CloseCom();
        }
    }

}
