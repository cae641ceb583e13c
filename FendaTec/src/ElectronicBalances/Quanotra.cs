/*
 * Reads 64-byte blocks from a serial balance, finds a weight field by its control characters and
 * forwards it, scaled by 1000, to Listener as an integer string. GetWeightLoop calls Init to build
 * the shared static port, opens it and writes a fixed command sequence before attaching the
 * DataReceived handler. CloseCom waits on the Initing, Opening and Listening flags before closing.
 * WriteCom(byte[]) opens a closed port for one write and closes it again.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using FendaTec.Config;
using FendaTec.Core.Abstract;
using FendaTec.Entity;
using FendaTec.ElectronicBalances;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    class Quanotra : ElectronicBalanceBlz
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
                string sscache = "";

                logger.Info("case Quanotra");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                    //向电子秤发送数据
                    byte[] buffer = HexUtils.HexStringToByte("3C50423E09");
                    // The command is written in the same try as the open, so if opening fails the
                    // write is skipped and only the error is logged.
                    _SerialPort.Write(buffer, 0, buffer.Length);

                }
                catch (Exception ex)
                {
                    logger.Error("Quanotra open err", ex);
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
                        byte[] bytes = new byte[64];
                        // One Read may return fewer than 64 bytes, and the zero bytes left in the
                        // array still go into s. A read timeout after 5000 ms is swallowed by the
                        // empty catch and leaves the port open.
                        _SerialPort.Read(bytes, 0, 64);
                        String s = Encoding.Default.GetString(bytes);
                        sBuffer = s;
                        // If character 1 is absent, start is -1 and the check below tests s[0]; if
                        // character 1 is the last character, s[start + 1] throws and the outer
                        // catch logs it.
                        int start = s.IndexOf(Convert.ToChar(1));//查找字符串中的数
                        // This if has no braces and governs the whole try block below, so a block
                        // is parsed only when character 2 directly follows character 1.
                        if (s[start + 1] == Convert.ToChar(2))
                            try
                            {
                                // The field is the seven characters starting three places after
                                // character 1; for example "001.234" parses as 1.234 and becomes
                                // "1234".
                                string ss = s.Substring(s.IndexOf(Convert.ToChar(1)) + 3, 7);
                                ss = Convert.ToInt32(Convert.ToDouble(ss) * 1000).ToString() ?? "";

                                // Only sscache guards against repeats here: every block is parsed,
                                // and a value equal to the last one sent is dropped.
                                if (!ss.Equals(sscache))
                                {
                                    logger.Info("invoke ss =>>" + ss);
                                    sscache = ss;
                                    Listener?.Invoke(ss);
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error("Quanotra err", ex);
                            }
                    }
                    catch (TimeoutException e)
                    {

                    }
                    catch (Exception e)
                    {
                        logger.Error("case Quanotra", e);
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
                    // DataReceived fires once 64 bytes are buffered, the size the handler reads.
                    _SerialPort.ReceivedBytesThreshold = 64;
                    b = true;
                }
            }
            catch (Exception e)
            {
                logger.Error("Quanotra init err", e);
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
