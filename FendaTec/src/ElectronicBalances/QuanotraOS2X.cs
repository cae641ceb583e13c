/*
 * Decodes binary frames from a serial balance into weight, tare, tare status and stability, and
 * reports changes through ResponseListener. GetWeightLoop calls Init to build the port, opens it,
 * writes a fixed command sequence and attaches a DataReceived handler. The handler cuts each frame
 * out of a 64-byte read, checks its type byte and parses fields at fixed offsets. Four caches
 * compare each decoded frame with the last report, so unchanged readings are not sent again.
 * CloseCom here also disposes and clears the static port, so WriteCom rebuilds it through Init.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core.Abstract;
using FendaTec.ElectronicBalances;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    /// <summary>
    /// Binary-frame driver. It reports weight through ResponseListener with an fk built from tare,
    /// tare status, stability and "QuanotraOS2X". _SerialPort is static and shared.
    /// </summary>
    class QuanotraOS2X : ElectronicBalanceBlz
    {
        private ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Closing makes the handler return at once and stops a second CloseCom call from
        /// re-entering. Listening marks a read in progress, which CloseCom waits for.
        /// </summary>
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
                    // The DataReceived handler attached in GetWeightLoop goes with the disposed
                    // object, so readings stop until GetWeightLoop runs again. A port that was not
                    // open is left in place.
                    _SerialPort.Dispose();
                    _SerialPort = null;
                }
            }
            Closing = false;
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

                    // Reads and writes time out after 5000 ms, and DataReceived fires once 64
                    // bytes are buffered, the size each handler call reads.
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    _SerialPort.ReceivedBytesThreshold = 64;
                    b = true;
                }
            }
            catch (Exception e)
            {
                logger.Error("QuanotraOS2X init err", e);
            }
            Initing = false;
            return b;
        }

        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                // One ResponseEntity is reused for every report from this port, so each invoke
                // overwrites data and obj on the same object a listener may still hold.
                ResponseEntity responseEntity = new ResponseEntity();
                responseEntity.code = ResponseCode.SUCCESS;
                string sBuffer = "";
                string sscache = "";
                string tarecache = "";
                string tareStatuscache = "";
                string stablecache = "";

                logger.Info("case QuanotraOS2X");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                    //向电子秤发送数据
                    byte[] buffer = { 60, 68, 66, 62, 9 };
                    _SerialPort.Write(buffer, 0, buffer.Length);
                }
                catch (Exception ex)
                {
                    logger.Error("QuanotraOS open err", ex);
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
                        _SerialPort.Read(bytes, 0, 64);

                        // Byte 171 delimits frames: start is the index of the first one, and end
                        // is the index of the next one after it.
                        int start = bytes.ToList().FindIndex(i => i == 171);
                        int end = bytes.ToList().FindIndex(start + 1, i => i == 171);
                        var s = Encoding.Default.GetString(bytes);
                        sBuffer = s;

                        // origin_s runs from the first delimiter up to but not including the
                        // second, so the offsets below count from the delimiter. With start 3 and
                        // end 30 it holds bytes[3] to bytes[29], and origin_s[13] is bytes[16].
                        // With no second delimiter, end is -1, the list comes out empty, and the
                        // index below throws into the outer catch.
                        var origin_s = bytes.ToList().Skip(start).Take(end - start).ToList();

                        // Frames whose byte 5 is not 0x83 produce no report.
                        if (origin_s[5] == 0x83)
                        {
                            try
                            {
                                var si = Convert.ToInt32(origin_s[13]);
                                var rstatus = Convert.ToInt32(origin_s[14]);
                                // Bit 0 of byte 13 gives the stable flag "1" or "0"; byte 14 is
                                // the tare status.
                                String stablestr = (si & 1) == 1 ? "1" : "0";
                                // When bit 1 of byte 13 is set, weight and tare are reported as
                                // "0" with stable "2", and the rest of the frame is skipped. For
                                // example, si = 3 gives "2", and si = 1 gives "1" through the
                                // normal path.
                                if ((si & 2) >> 1 == 1)
                                {
                                    var ss = "0";
                                    var tare = "0";

                                    stablestr = "2";
                                    var tareStatus = rstatus.ToString();
                                    if (!ss.Equals(sscache) || !tare.Equals(tarecache) || !stablestr.Equals(stablecache) || !tareStatus.Equals(tareStatuscache))
                                    {
                                        sscache = ss;
                                        tarecache = tare;
                                        stablecache = stablestr;
                                        tareStatuscache = tareStatus;

                                        logger.Info($"weight invoke=>weight:{ss},tare:{tare},stable:{stablestr},tareStatus:{tareStatuscache}");
                                        responseEntity.data = ss;
                                        responseEntity.obj = new fk<string, string, string, string>(tare, tareStatus, stablestr, "QuanotraOS2X");
                                        ResponseListener?.Invoke(responseEntity);
                                    }
                                    // Returning here still runs the finally block, which clears
                                    // Listening.
                                    return;
                                }

                                // Only tare status 1 or 0 produces a report; any other value is
                                // dropped.
                                if(rstatus == 1) {
                                    //有去皮值
                                    var wsymbol = Convert.ToInt32(origin_s[17]) == 0b10000000 ? "-" : "";
                                    // Bytes 18 to 20 are turned into hex text and parsed as one
                                    // hexadecimal number. If that text is "003039", the weight is
                                    // 12345, or "-12345" when the sign byte is set. The weight is
                                    // sent unscaled.
                                    var w = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { origin_s[18], origin_s[19], origin_s[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    w = wsymbol + w;

                                    var tarewsymbol = Convert.ToInt32(origin_s[21]) == 0b10000000 ? "-" : "";
                                    // Tare uses the same layout, a sign byte plus three value
                                    // bytes, at bytes 21 to 24.
                                    var tare = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { origin_s[22], origin_s[23], origin_s[24] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    tare = tarewsymbol + tare;


                                    var ss = w;
                                    var tareStatus = rstatus.ToString();
                                    // A change in any one of weight, tare, stability or tare
                                    // status triggers a report, and all four caches are then
                                    // updated.
                                    if (!ss.Equals(sscache) || !tare.Equals(tarecache) || !stablestr.Equals(stablecache) || !tareStatus.Equals(tareStatuscache))
                                    {
                                        sscache = ss;
                                        tarecache = tare;
                                        stablecache = stablestr;
                                        tareStatuscache = tareStatus;

                                        logger.Info($"weight invoke=>weight:{ss},tare:{tare},stable:{stablestr},tareStatus:{tareStatuscache}");
                                        responseEntity.data = ss;
                                        responseEntity.obj = new fk<string, string, string, string>(tare, tareStatus, stablestr, "QuanotraOS2X");
                                        ResponseListener?.Invoke(responseEntity);
                                    }

                                }
                                else if(rstatus == 0)
                                {
                                    var wsymbol = Convert.ToInt32(origin_s[17]) == 0b10000000 ? "-" : "";
                                    var w = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { origin_s[18], origin_s[19], origin_s[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    w = wsymbol + w;

                                    // Without a tare, tare is reported as "0" and bytes 21 to 24
                                    // are not read.
                                    var tare = "0";

                                    var ss = w;
                                    var tareStatus = rstatus.ToString();
                                    if (!ss.Equals(sscache) || !tare.Equals(tarecache) || !stablestr.Equals(stablecache) || !tareStatus.Equals(tareStatuscache))
                                    {
                                        sscache = ss;
                                        tarecache = tare;
                                        stablecache = stablestr;
                                        tareStatuscache = tareStatus;

                                        logger.Info($"weight invoke=>weight:{ss},tare:{tare},stable:{stablestr},tareStatus:{tareStatuscache}");
                                        responseEntity.data = ss;
                                        responseEntity.obj = new fk<string, string, string, string>(tare, tareStatus, stablestr, "QuanotraOS2X");
                                        ResponseListener?.Invoke(responseEntity);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error("QuanotraOS2X err", ex);
                            }
                        }

                    }
                    catch (TimeoutException e)
                    {

                    }
                    catch (Exception e)
                    {
                        logger.Error("case QuanotraOS2X", e);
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
        /// Builds the port on demand. If Init cannot build it, _SerialPort stays null, and the
        /// IsOpen call throws into the catch below, which logs it. A port opened just for this
        /// write is closed by CloseCom, which here also disposes it, so the next call runs Init
        /// again.
        /// </summary>
        public override void WriteCom(byte[] bytestring)
        {
            if (_SerialPort == null)
            {
                this.Init();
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
                    _SerialPort.Write(bytestring, 0, bytestring.Length);
            }
            catch (Exception e)
            {
                logger.Error("QuanotraOS2X open err", e);
            }
        }
    }
}
