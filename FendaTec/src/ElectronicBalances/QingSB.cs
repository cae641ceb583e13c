/*
 * Drives a serial-port scale and turns its binary frames into JSON weight messages for the base
 * class's Listener. GetWeightLoop calls Init to build the shared static port from the cached
 * "scale" settings, opens it, sends a request, and attaches a DataReceived handler. The handler
 * cuts one frame out of each 64-byte read, decodes the status, total and second value, and
 * forwards a message only when it differs from the last one sent. The Initing, Opening, Listening
 * and Closing flags let CloseCom wait for the other steps before it tears the port down.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaTec.Core.Abstract;
using FendaTec.Utils;
using log4net;
using System.Reflection;
using System.IO.Ports;
using System.Windows.Forms;

namespace FendaTec.ElectronicBalances
{
    class QingSB : ElectronicBalanceBlz
    {
        /// <summary>
        /// 日志
        /// </summary>
        private ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set while CloseCom runs. The receive handler checks it and drops incoming data so it
        /// does not read from a port being closed.
        /// </summary>
        public bool Closing = false;
        /// <summary>
        /// 是否在监听 true 监听中
        /// </summary>
        public bool Listening = false;
        public bool Initing = false;
        /// <summary>
        /// Static, so every instance shares one port. Init replaces it, and CloseCom disposes it
        /// and sets it to null.
        /// </summary>
        public static SerialPort _SerialPort;

        public bool Opening = false;
        public QingSB()
        {
            // 平台英译名称（用作文件名）
            this.Brand = "QingSB";
        }

        public override void CloseCom()
        {
            // A second CloseCom call made while one is already closing returns at once.
            if (Closing) { return; }
            // These loops spin with Application.DoEvents, so the UI keeps processing messages
            // while init or open finishes. Closing is set only after both are done.
            while (Initing) { Application.DoEvents(); }
            while (Opening) { Application.DoEvents(); }
            Closing = true;

            if (_SerialPort != null)
            {
                // Waits for a receive handler that is already running, so Close does not happen in
                // the middle of a Read.
                while (Listening) { Application.DoEvents(); }
                // Only an open port is closed, disposed and set to null. A port that exists but is
                // not open stays assigned.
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
        /// 配置信息
        /// </summary>
        public bool Init()
        {
            Initing = true;
            bool result = false;
            try
            {
                // The cached scale entry is a JSON string whose port field names the COM port. If
                // the entry is missing or malformed, the exception is logged and Init returns
                // false.
                dynamic cacheScale = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
                string cacheKey = cacheScale.port;
                // With no port configured, no port is created and the result stays false, so
                // GetWeightLoop does nothing.
                if (!string.IsNullOrEmpty(cacheKey))
                {
                    //防止多次 初始化造成保协议的错误
                    if (_SerialPort != null && _SerialPort.IsOpen)
                    {
                        _SerialPort.Close();
                    }
                    // 9600 is the baud rate. Reads and writes time out after 5000 ms. The
                    // threshold of 64 makes DataReceived fire only after at least 64 bytes are
                    // buffered, which matches the 64-byte read in the handler.
                    _SerialPort = new SerialPort(cacheKey, 9600);
                    _SerialPort.ReadTimeout = 5000;
                    _SerialPort.WriteTimeout = 5000;
                    //读取串口缓冲区中的字符个数阀值的大小 default=1
                    _SerialPort.ReceivedBytesThreshold = 64;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                logger.Error("QingSB init err", ex);
            }
            Initing = false;
            return result;
        }
        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;

                // These locals are captured by the handler, so each GetWeightLoop call keeps its
                // own last-sent message in sscache.
                string sBuffer = "";
                string sscache = "";
                logger.Info("case QingSB");
                try
                {
                    if (!_SerialPort.IsOpen)
                    {
                        _SerialPort.Open();
                    }
                    //读取地址
                    byte[] rAdr = new byte[] { 0x3C, 0x44, 0x42, 0x3E, 0x09 };
                    // An open or write failure is only logged. Opening is still cleared and the
                    // handler is still attached afterwards.
                    _SerialPort.Write(rAdr, 0, rAdr.Length);
                }
                catch (Exception ex)
                {
                    logger.Error("QingSB open err", ex);
                }
                Opening = false;
                // The handler runs on the serial port's event thread, not the UI thread. Listener
                // is therefore invoked from that thread.
                _SerialPort.DataReceived += new SerialDataReceivedEventHandler((sender, args) =>
                {
                    try
                    {
                        if (Closing)
                        {
                            return;
                        }

                        Listening = true;
                        byte[] buff = new byte[64];
                        // Bytes that this Read does not fill stay zero in the 64-byte buffer.
                        _SerialPort.Read(buff, 0, 64);
                        //找出起始位置
                        int start = buff.ToList().FindIndex(i => i == 0xAB);
                        //尾字节
                        int end = buff.ToList().FindIndex(start + 2, i => i == 0xAB);

                        var bstring = Encoding.Default.GetString(buff);
                        sBuffer = bstring;
                        // /AB AB 01 00 00 85 B0 41 8A 02 01 00 0F 60 00 EF FD FF 80 34 5C 80 36 36 00 00 A1 AB AB 01 00 00 85 B0 41 8A 02 01 00 0F 60 00 EF FD FF 80 34 5C 80 36 36 00 00 A1 
                        List<byte> revByte = buff.ToList().Skip(start).Take(end - start).ToList();

                        // Only frames with 0x83 at offset 5 are decoded. The sample frame has 0x85
                        // at that offset and is ignored.
                        if (revByte[5] == 0x83)
                        {
                            //获取数据
                            try
                            {

                                int status1 = Convert.ToInt32(revByte[13]);
                                int status2 = Convert.ToInt32(revByte[14]);

                                // Bit 0 of status1 gives the stable flag as "1" or "0". Bit 1
                                // marks overflow, which is reported once as the plain string
                                // "overflow" and ends the handling of that frame.
                                string stable = (status1 & 0x01) == 0x01 ? "1" : "0";
                                if ((status1 & 0x02) >> 1 == 0x01)
                                {
                                    string temp = "overflow";
                                    if (!temp.Equals(sscache))
                                    {
                                        sscache = temp;
                                        Listener?.Invoke(temp);
                                    }
                                    return;
                                }
                                // status2 picks the message shape: 1 carries both values, 0
                                // carries only the total with jia fixed to "0". Any other value
                                // sends nothing.
                                if (status2 == 1)
                                {
                                    string jsign = Convert.ToInt32(revByte[17]) == 128 ? "-" : "";
                                    // Each value is three bytes whose hex text is parsed as a hex
                                    // number. For example, the text 000F60 parses to 3936. A sign
                                    // byte of 128 before the value prefixes "-".
                                    string juint = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { revByte[18], revByte[19], revByte[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    juint = jsign + juint;
                                    string xsign = Convert.ToInt32(revByte[21]) == 128 ? "-" : "";
                                    string xuint = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { revByte[22], revByte[23], revByte[24] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    xuint = xsign + xuint;
                                    // display is a string here, but it is a number in the status2
                                    // == 0 branch, so the two JSON shapes differ in that field's
                                    // type.
                                    string jsonstr = JsonConvert.SerializeObject(new { sum = juint, jia = xuint, display = status2.ToString(), stable = stable });
                                    // Comparing with the last message sent suppresses repeats, so
                                    // Listener fires only when the reading changes.
                                    if (!jsonstr.Equals(sscache))
                                    {
                                        sscache = jsonstr;
                                        Listener?.Invoke(jsonstr);
                                    }
                                }
                                else if (status2 == 0)
                                {
                                    string sign = Convert.ToInt32(revByte[17]) == 128 ? "-" : "";
                                    string uint8 = int.Parse(StringConvert.ByteArrayToHexString(new byte[] { revByte[18], revByte[19], revByte[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
                                    uint8 = sign + uint8;
                                    string jsons = JsonConvert.SerializeObject(new { sum = uint8, jia = "0", display = status2, stable = stable });
                                    if (!jsons.Equals(sscache))
                                    {
                                        sscache = jsons;
                                        Listener?.Invoke(jsons);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                logger.Error("QingSB err", ex);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {

                        logger.Error("case QingSB", ex);

                    }
                    finally
                    {
                        // Always cleared, even after an early return or an exception, so
                        // CloseCom's wait on Listening can finish.
                        Listening = false;
                    }
                });
            }
        }
        public override void OpenCom()
        {
        }

        public override void WriteCom()
        {
        }

        public override void WriteCom(byte[] bytestring)
        {
            if (_SerialPort == null)
            {
                // Init returns false and leaves the port null when no port is configured. The
                // access to IsOpen that follows then throws, and the catch only logs it.
                Init();
            }
            try
            {
                // A closed port is opened just for this write and then closed again through
                // CloseCom, which disposes it and sets it to null, so the next write runs Init
                // again. An already open port is written to and left open.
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
                logger.Error("QuanotraOS2X open err", ex);
            }
        }
    }
}
