/*
 * Receives weight readings from a serial balance in 32-byte blocks and passes each new value to
 * the inherited Listener as raw five-character text. GetWeightLoop calls Init to build the shared
 * static port, opens it and attaches a DataReceived handler. A block of all spaces is reported as
 * "0"; otherwise the weight follows a 10, 13 byte pair. Here CloseCom also disposes the port and
 * sets the static field to null, so the next WriteCom or GetWeightLoop must build a new one
 * through Init.
 */
using log4net;
using System;

using System.IO.Ports;
using System.Linq;
using System.Reflection;

using FendaTec.Core.Abstract;



namespace FendaTec.ElectronicBalances
{
    internal class RensaTix : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Shared by all RensaTix instances; it is null after CloseCom has closed it.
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
                    // The port is disposed and the field cleared only when the port was open; a
                    // closed port object is kept.
                    _SerialPort.Close();
                    _SerialPort.Dispose();
                    _SerialPort = null;
                }
            }
            Closing = false;
        }


        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                // Last value passed on, held in the handler's closure and reset by each
                // GetWeightLoop call.
                string sscache = "";
                logger.Info("case RensaTix");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                }
                catch (Exception sr)
                {
                    logger.Error("RensaTix open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        // There is no sleep before reading. The handler relies on the 32-byte
                        // threshold set in Init, and Read returns whatever is buffered, up to 32
                        // bytes.
                        int buflength = 32;
                        byte[] sData = new byte[buflength];
                        _SerialPort.Read(sData, 0, buflength);

                        var buffers = sData.ToList();
                        // Counts bytes equal to 32 (space); only a block of exactly 32 spaces
                        // counts as blank. A short read leaves trailing zero bytes in the array,
                        // so it is never treated as blank.
                        var count = buffers.Count(i => i == 32);
                        // A block made only of byte 32 (spaces) is reported as "0" every time. The
                        // cache is set to "0", so the next real weight is compared with what was
                        // last reported.
                        if (count == buflength)
                        {
                            logger.Info(string.Format("空格数量:{0}", count));
                            sscache = "0";
                            Listener?.Invoke("0");
                        }
                        else
                        {
                            // Finds the first byte 10 and requires a 13 right after it; the five
                            // bytes that follow are the weight. With no 10 in the block, xIndex is
                            // -1 and the byte at index 0 is tested instead.
                            int xIndex = buffers.FindIndex(i => i == 10);
                            if (buffers[xIndex + 1] == 13)
                            {
                                // Decoded as ASCII and passed on unparsed, so leading spaces or
                                // zeros stay part of the value and of the change check. Fewer than
                                // five bytes after the pair gives a shorter string.
                                var ss = System.Text.Encoding.ASCII.GetString(buffers.Skip(xIndex + 2).Take(5).ToArray());
                                if (!ss.Equals(sscache))
                                {
                                    sscache = ss;
                                    Listener?.Invoke(ss);
                                }
                            }
                            else
                            {
                                // A 10 not followed by 13 is logged, and the block is dropped.
                                logger.Info("pos err");
                            }
                        }

                    }
                    catch (TimeoutException)
                    {

                    }
                    catch (Exception ex)
                    {
                        logger.Error("case RensaTix", ex);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


        /// <summary>
        /// Returns false when the device has no port name or a setting fails to convert; otherwise
        /// the new port replaces the shared one.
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
                    // A threshold of 32 matches the block length the handler reads.
                    _SerialPort.ReceivedBytesThreshold = 32;
                    portConfigured = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("RensaTix init err", ex);
            }
            Initing = false;
            return portConfigured;
        }



        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] bytestring)
        {
            // Needed after CloseCom, which leaves the field null. If Init fails, the IsOpen access
            // throws and the catch logs it, so callers see no exception.
            if (_SerialPort == null) Init();
            try
            {
                if (!_SerialPort.IsOpen)
                {
                    // A closed port is opened for this write only; CloseCom then disposes it and
                    // clears the field.
                    _SerialPort.Open();
                    _SerialPort.Write(bytestring, 0, bytestring.Length);
                    CloseCom();
                }
                else
                {
                    _SerialPort.Write(bytestring, 0, bytestring.Length);
                }
            }
            catch (Exception sr)
            {
                logger.Error("RensaTix open err", sr);
            }
        }
    }

}
