/*
 * Reads integer weights from a serial balance that answers in framed packets and passes each
 * changed value to the inherited Listener. GetWeightLoop builds the shared static port through
 * Init, opens it, sends a fixed four-byte request and attaches a DataReceived handler that locates
 * a 19-byte frame in each 64-byte read. CloseCom waits on the Initing, Opening and Listening flags
 * before closing, and sets Closing so later handler runs return early. WriteCom(byte[]) writes to
 * an open port, or opens the port, writes and closes it again.
 */
using log4net;
using System;

using System.IO.Ports;
using System.Linq;
using System.Reflection;

using FendaTec.Core.Abstract;



namespace FendaTec.ElectronicBalances
{

    internal class LORBETRO : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// One port shared by all LORBETRO instances; Init replaces it.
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
                // Last reported weight, kept in the handler's closure and reset on each
                // GetWeightLoop call.
                string sscache = "";
                logger.Info("case LORBETRO");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                    // Sent once right after opening. If Open throws, this write is skipped and the
                    // error is logged, but the handler is still attached.
                    byte[] sendData = { 2, 67, 3, 13 };
                    _SerialPort.Write(sendData, 0, sendData.Length);
                }
                catch (Exception sr)
                {
                    logger.Error("LORBETRO open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        byte[] sData = new byte[64];
                        // Waits 100 ms so the frame can finish arriving before up to 64 bytes are
                        // read. Bytes left unread stay in the buffer for the next event.
                        System.Threading.Thread.Sleep(100);
                        _SerialPort.Read(sData, 0, 64);
                        // Index of the first byte equal to 2, taken as the frame start. If there
                        // is none, FindIndex returns -1 and the checks below test bytes 10 and 17.
                        var xList = sData.ToList().FindIndex(i => i == 2);
                        // A frame is accepted only when the bytes 11 and 18 positions after its
                        // start both equal 13; otherwise the block is ignored without logging. An
                        // index past the 64-byte array throws, and the outer catch logs it.
                        if (sData[xList + 11] == 13 && sData[xList + 18] == 13)
                        {
                            // Copies the 19 bytes from the start byte through the second 13.
                            var pList = sData.ToList().Skip(xList).Take(19).ToList();
                            try
                            {
                                // The weight is the 6 bytes after the start byte, parsed as an
                                // integer, so "001234" is reported as "1234". A change is judged
                                // on this normalized value, not on the raw text.
                                string ss = System.Text.Encoding.Default.GetString(pList.Skip(1).Take(6).ToArray());
                                ss = Convert.ToInt32(ss).ToString() ?? "";
                                if (!ss.Equals(sscache))
                                {
                                    sscache = ss;
                                    Listener?.Invoke(ss);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.Error("LORBETRO err", e);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {

                    }
                    catch (Exception ex)
                    {
                        logger.Error("case LORBETRO", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }


        /// <summary>
        /// Settings come from the inherited device fields, with parity and stop bits parsed by enum
        /// name. An empty port name or a failed conversion makes the method return false.
        /// </summary>
        public bool Init()
        {
            Initing = true;
            bool portConfigured = false;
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
                    // The handler fires when 64 bytes are buffered, which matches its 64-byte
                    // read.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    portConfigured = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("LORBETRO init err", ex);
            }
            Initing = false;
            return portConfigured;
        }


        public override void WriteCom(byte[] str)
        {
            // If Init cannot build a port, the exception raised below is caught and logged, so
            // this method does not throw to its caller.
            if (_SerialPort == null) Init();
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    // A closed port is opened just for this write and then closed through
                    // CloseCom; a port that was already open is left open.
                    _SerialPort.Open();
                    _SerialPort.Write(str, 0, str.Length);
                    CloseCom();
                }
                else
                {
                    _SerialPort.Write(str, 0, str.Length);
                }
            }
            catch (Exception sr)
            {
                logger.Error("LORBETRO open err", sr);
            }
        }
    }

}
