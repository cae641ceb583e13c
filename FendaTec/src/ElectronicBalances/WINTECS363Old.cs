/*
 * Reads line-based weights from a serial balance and passes each change to the inherited Listener
 * in thousandths. Init takes the port name from a JSON value cached under "scale" and uses a fixed
 * 9600 baud. GetWeightLoop opens the shared static port and attaches a DataReceived handler that
 * reads one line per event. A read timeout closes the port through CloseCom, which waits on the
 * Initing, Opening and Listening flags and then disposes the port.
 */
using log4net;
using Newtonsoft.Json;
using System;

using System.IO.Ports;
using System.Reflection;

using FendaTec.Core.Abstract;
using FendaTec.Utils;



namespace FendaTec.ElectronicBalances
{
    internal class WINTECS363Old : ElectronicBalanceBlz
    {
        public bool Closing;

        public bool Listening;

        public bool Initing;

        public bool Opening;

        /// <summary>
        /// Shared by all WINTECS363Old instances. CloseCom disposes the port but leaves this field
        /// set.
        /// </summary>
        public static SerialPort _SerialPort;

        private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public override void CloseCom()
        {
            if (Closing) return;
            while (Initing) System.Windows.Forms.Application.DoEvents();
            while (Opening) System.Windows.Forms.Application.DoEvents();
            Closing = true;
            if (_SerialPort != null)
            {
                while (Listening) System.Windows.Forms.Application.DoEvents();
                if (_SerialPort.IsOpen)
                {
                    // Dispose follows Close only when the port was open.
                    _SerialPort.Close();
                    _SerialPort.Dispose();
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
                logger.Info("case WINTECS363");
                try
                {
                    if (!_SerialPort.IsOpen) _SerialPort.Open();
                }
                catch (Exception sr)
                {
                    logger.Error("WINTECS363 open err", sr);
                }
                Opening = false;
                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    try
                    {
                        if (Closing) return;
                        Listening = true;
                        // A 40 ms pause, then ReadLine waits up to 2000 ms for a newline.
                        System.Threading.Thread.Sleep(40);
                        string s = _SerialPort.ReadLine();
                        // Characters 5 to 10 are parsed with the current culture, then multiplied
                        // by 1000 and rounded. Where '.' is the decimal separator, "01.250"
                        // becomes "1250".
                        s = Convert.ToInt32(Convert.ToDouble(s.Substring(5, 6)) * 1000).ToString() ?? "";
                        if (!sBuffer.Equals(s))
                        {
                            sBuffer = s;
                            Listener?.Invoke(s);
                        }
                    }
                    catch (TimeoutException)
                    {
                        // Cleared first because CloseCom waits while Listening is true, and this
                        // run set it.
                        Listening = false;
                        CloseCom();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("case WINTECS363", ex);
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
            bool flag = false;
            try
            {
                // The cached "scale" value is read as a JSON string, and its port property is
                // used. A malformed value throws, is logged, and makes Init return false; an empty
                // port also returns false.
                dynamic scaleset = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
                string text = scaleset.port;
                if (!string.IsNullOrEmpty(text))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }

                    // Only the port name and 9600 baud are set; parity, data bits and stop bits
                    // keep the SerialPort defaults.
                    _SerialPort = new SerialPort(text, 9600);
                    _SerialPort.ReadTimeout = 2000;
                    _SerialPort.WriteTimeout = 2000;
                    _SerialPort.ReceivedBytesThreshold = 64;
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("WINTECS363 init err", ex);
            }
            Initing = false;
            return flag;
        }


        public override void OpenCom()
        {
        }

        /// <summary>
        /// Writes "open" with CR LF. An open port is left open; a closed one is opened for the
        /// write and then closed.
        /// </summary>
        public override void WriteCom()
        {
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Write("open\r\n");
                    return;
                }
                _SerialPort.Open();
                _SerialPort.Write("open\r\n");
                CloseCom();
            }
            else if (this.Init())
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
                _SerialPort.Write("open\r\n");
                CloseCom();
            }
        }
    }

}
