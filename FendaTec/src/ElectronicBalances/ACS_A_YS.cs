/*
 * Reads fixed 40-byte text blocks from a serial balance. Each block gives the seven characters
 * after "=", which are reversed, scaled by 1000 and forwarded to Listener as an integer string.
 * Init builds the shared static port with 5000 ms timeouts, and GetWeightLoop opens it and
 * attaches the DataReceived handler. CloseCom waits on the Initing, Opening and Listening flags
 * before closing. WriteCom(byte[]) opens a closed port for a single write and closes it
 * afterwards.
 */
using log4net;
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Config;
using FendaTec.Core.Abstract;
using FendaTec.ElectronicBalances;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    class ACS_A_YS : ElectronicBalanceBlz
    {
        private ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool Closing;
        public bool Listening;

        public bool Initing;

        public bool Opening;

        public static SerialPort _SerialPort;

        public override void CloseCom()
        {
            if (Closing)
            {
                return;
            }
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
                }
            }
            Closing = false;
        }

        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                string sBuffer = "";
                // sBuffer keeps the last raw block and sscache the last value sent, so a block
                // that changes without changing the value is not reported twice.
                string sscache = "";

                logger.Info("case ACS_A_YS");

                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("ACS_A_YS open err", ex);
                }

                Opening = false;

                _SerialPort.DataReceived += (object sender, SerialDataReceivedEventArgs args) =>
                {
                    try
                    {
                        if (Closing)
                        {
                            return;
                        }
                        Listening = true;
                        byte[] bytes = new byte[40];
                        // The 100 ms pause lets the rest of a block arrive before the single Read.
                        // Read can still return fewer than 40 bytes, and the unused tail then
                        // decodes as zero characters in s.
                        Thread.Sleep(100);
                        // A read timeout is swallowed by the empty catch and the port stays open,
                        // whereas ACS_A closes its port on timeout.
                        _SerialPort.Read(bytes, 0, 40);
                        String s = Encoding.Default.GetString(bytes);

                        if (!sBuffer.Equals(s))
                        {
                            sBuffer = s;
                            // If no "=" is found, start is -1 and the seven characters are taken
                            // from the beginning; if fewer than seven follow, Substring throws and
                            // the outer catch logs it.
                            int start = s.IndexOf("=");//查找字符串中的数
                            // Example: the characters "05.2100" after "=" reverse to "0012.50",
                            // which parses as 12.5 and becomes "12500".
                            String repS = new string(s.Substring(start + 1, 7).ToCharArray().Reverse().ToArray());
                            repS = Convert.ToInt32(Convert.ToDouble(repS) * 1000).ToString() ?? "";
                            if (!repS.Equals(sscache))
                            {
                                sscache = repS;
                                try
                                {
                                    logger.Info("invoke sss =>>" + repS);
                                    Listener?.Invoke(repS);
                                }
                                catch (Exception ex)
                                {
                                    logger.Error("ACS_A_YS err", ex);
                                }
                            }
                        }
                    }
                    catch (TimeoutException e)
                    {

                    }
                    catch (Exception e)
                    {
                        logger.Error("case ACS_A_YS", e);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }

        public bool Init()
        {
            Initing = true;
            bool b = false;
            try
            {
                var s3 = device.port;
                if (!string.IsNullOrEmpty(s3))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                    _SerialPort = new SerialPort(s3, Convert.ToInt32(device.baudrate),
                        (Parity)Enum.Parse(typeof(Parity), device.parity),
                        Convert.ToInt32(device.databits),
                        (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));

                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // DataReceived fires once at least 40 bytes are buffered, which matches the
                    // 40-byte read in the handler.
                    _SerialPort.ReceivedBytesThreshold = 40;
                    b = true;
                }
            }
            catch (Exception e)
            {
                logger.Error("ACS_A_YS init err", e);
            }
            Initing = false;
            return b;
        }

        public override void OpenCom()
        {

        }

        public override void WriteCom()
        {

        }

        public override void WriteCom(byte[] str)
        {
            if (_SerialPort == null)
            {
                this.Init();
            }
            if (_SerialPort == null)
            {
                return;
            }
            if (_SerialPort.IsOpen)
            {
                _SerialPort.Write(str, 0, str.Length);
            }
            else
            {
                _SerialPort.Open();
                _SerialPort.Write(str, 0, str.Length);
                CloseCom();
            }
        }
    }
}
