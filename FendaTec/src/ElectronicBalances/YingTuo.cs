/*
 * Reads weight frames from a serial-port balance, turns them into JSON strings for the Listener
 * callback, and sends fixed byte commands for tare and zero. Init builds the port from the cached
 * "scale" setting. GetWeightLoop then opens the port and attaches a DataReceived handler that
 * buffers bytes, finds frames starting at 0x55 and decodes them with one of two resolvers. The
 * Initing, Opening, Listening and Closing flags are shared between these steps, so CloseCom waits
 * for any init, open or running read to end before closing. Identical consecutive readings are
 * suppressed, so Listener only sees changes.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Runtime;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    internal class YingTuo : ElectronicBalanceBlz
    {
        /// <summary>
        /// Set while CloseCom runs. The receive handler skips reading while it is set, and a second
        /// CloseCom call returns at once.
        /// </summary>
        public bool Closing;
        public bool Listening;
        public bool Initing;
        public bool Opening;
        ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public SerialPort _SerialPort;

        public YingTuo()
        {
            Brand = "YingTuo";
        }

        /// <summary>
        /// Spins with Application.DoEvents until init, open and any running receive handler finish,
        /// so the port is not closed under them. DoEvents can re-enter CloseCom, which is why the
        /// Closing check comes first.
        /// </summary>
        public override void CloseCom()
        {
            logger.Info("YingTuo Closing");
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

                // The port is disposed and cleared only if it was open; a closed port object stays
                // assigned.
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                    _SerialPort.Dispose();
                    _SerialPort = null;
                }
            }

            Closing = false;
        }

        /// <summary>
        /// Despite the name this does not loop. It opens the port once and then relies on the
        /// DataReceived event for every later reading.
        /// </summary>
        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                // Holds the last JSON passed to Listener; a new frame that decodes to the same
                // string is not reported.
                string sscache = "";
                logger.Info("YingTuo Opening");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("YingTuo open err", ex);
                }

                // Cleared even when Open failed and was only logged, so CloseCom does not wait
                // forever.
                Opening = false;
                // Collects bytes across events, because one frame can arrive split over several
                // reads; it lives as long as the handler.
                var lastbyte = new List<byte>();
                _SerialPort.DataReceived += (sender, args) =>
                {
                    if (args.EventType == SerialData.Eof)
                        return;

                    try
                    {
                        if (Closing)
                            return;
                        Listening = true;
                        var buffer = new byte[10];
                        // Reads at most 10 bytes per event, and the resize trims the array to the
                        // count actually read.
                        var read = _SerialPort.Read(buffer, 0, 10);
                        Array.Resize(ref buffer, read);
                        lastbyte.AddRange(buffer);
                        // Drops one leading non-header byte; FindIndex then discards everything
                        // before the next 0x55. For example, [0x12, 0x34, 0x55, ...] first loses
                        // 0x12, then index 1 removes 0x34. With no 0x55 the bytes stay buffered.
                        if (lastbyte[0] != 0x55)
                        {
                            lastbyte.RemoveRange(0, 1);
                        }

                        var index = lastbyte.FindIndex(i => i == 0x55);
                        if (index == -1)
                        {
                            return;
                        }

                        lastbyte.RemoveRange(0, index);
                        if (lastbyte.Count >= 10)
                        {
                            // Byte 2 picks the frame length: 0x07 means a 10-byte frame without
                            // tare, 0x0F means an 18-byte frame with tare. Any other value drops
                            // the header byte so a later 0x55 can start the next frame.
                            if (lastbyte[2] == 0x07)//不带去皮
                            {
                                string readCal = ResolveWithoutTare(lastbyte);
                                lastbyte.RemoveRange(0, 10);
                                if (!string.IsNullOrEmpty(readCal) && !sscache.Equals(readCal))
                                {
                                    sscache = readCal;
                                    Listener?.Invoke(readCal);
                                }
                            }
                            else if (lastbyte[2] == 0x0F)
                            {
                                // An 18-byte frame that is still incomplete is left untouched, so
                                // the next event can finish it.
                                if (lastbyte.Count < 18)
                                {
                                    return;
                                }

                                string readCal = ResolveWithTare(lastbyte);
                                lastbyte.RemoveRange(0, 18);
                                if (!string.IsNullOrEmpty(readCal) && !sscache.Equals(readCal))
                                {
                                    sscache = readCal;
                                    Listener?.Invoke(readCal);
                                }
                            }
                            else
                            {
                                lastbyte.RemoveRange(0, 1);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.Error("YingTuo err", ex);
                    }
                    finally
                    {
                        // Cleared in finally, even after an exception, so the wait loop in
                        // CloseCom ends.
                        Listening = false;
                    }
                };
            }
        }

        /// <summary>
        /// Bit 0 of byte 4 set gives normal "0", clear gives "1". Bytes 6 to 8 are read as one hex
        /// number: 00 03 E8 gives "0003E8", which is 1000. If byte 5 equals 128, a minus sign is
        /// added, giving "-1000". Tare and stable are always "0".
        /// </summary>
        private string ResolveWithoutTare(List<byte> lastbyte)
        {
            //1=正常 0=不正常
            var normal = (lastbyte[4] & 1) != 0 ? "0" : "1";
            var weight = int.Parse(
                    StringUtils.ByteArrayToHexString(new byte[] { lastbyte[6], lastbyte[7], lastbyte[8] }),
                    System.Globalization.NumberStyles.HexNumber)
                .ToString();
            if (lastbyte[5] == 128)
            {
                weight = "-" + weight;
            }

            
            return JsonConvert.SerializeObject(new { weight = weight, tare = "0", stable = "0", normal = normal, type = "YingTuo" });
        }

        /// <summary>
        /// Uses the same status and weight layout as the short frame, plus a tare from bytes 10 to
        /// 12 with its sign in byte 9. Stable is always "1".
        /// </summary>
        private string ResolveWithTare(List<byte> lastbyte)
        {
            //1=正常 0=不正常
            var normal = ((lastbyte[4]) & 1) != 0 ? "0" : "1";
            var weight = int.Parse(
                    StringUtils.ByteArrayToHexString(new byte[] { lastbyte[6], lastbyte[7], lastbyte[8] }),
                    System.Globalization.NumberStyles.HexNumber)
                .ToString();
            if (lastbyte[5] == 128)
            {
                weight = "-" + weight;
            }

            var tare = int.Parse(
                    StringUtils.ByteArrayToHexString(new byte[] { lastbyte[10], lastbyte[11], lastbyte[12] }),
                    System.Globalization.NumberStyles.HexNumber)
                .ToString();
            if (lastbyte[9] == 128)
            {
                tare = "-" + tare;
            }


            return JsonConvert.SerializeObject(
                new { weight = weight, tare = tare, stable = "1", normal = normal, type = "YingTuo" });
        }

        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }

        /// <summary>
        /// If the port is closed, it is opened just for this write and then closed again through
        /// CloseCom. An already open port is written to and left open.
        /// </summary>
        public override void WriteCom(byte[] bytestring)
        {
            if (_SerialPort == null)
            {
                Init();
            }

            try
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                    _SerialPort.Write(bytestring, 0, bytestring.Length);
                    CloseCom();
                }
                else
                {
                    _SerialPort.Write(bytestring, 0, bytestring.Length);
                }
            }
            catch (Exception ex)
            {
                logger.Error("YingTuo open err", ex);
            }
        }

        /// <summary>
        /// Sends a fixed five-byte command that begins with the same 0x55 byte as incoming frames.
        /// </summary>
        public override void SetScaleTare()
        {
            WriteCom(new byte[] { 0x55, 0xAA, 0x02, 0x03, 0x05 });
        }

        public override void SetScaleZero()
        {
            WriteCom(new byte[] { 0x55, 0xAA, 0x02, 0x04, 0x06 });
        }

        /// <summary>
        /// Takes the port name from the cached "scale" JSON. An empty name returns false and keeps
        /// the current port. Otherwise any open port is closed and replaced by a new one at 9600
        /// baud. Parse errors are logged and give false.
        /// </summary>
        public bool Init()
        {
            Initing = true;
            var result = false;
            try
            {
                dynamic cache = JsonConvert.DeserializeObject(CacheManager.GetScale("scale")  as string);
                string port = cache.port;
                if (!string.IsNullOrEmpty(port))
                {
                    if (_SerialPort != null && _SerialPort.IsOpen)
                        _SerialPort.Close();
                    _SerialPort = new SerialPort(port, 9600);

                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    // Ten matches the shorter frame length, so DataReceived fires once a full
                    // no-tare frame may be buffered.
                    _SerialPort.ReceivedBytesThreshold = 10;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("YingTuo init err", ex);
            }

            Initing = false;
            return result;
        }
    }
}
