using System;
using System.IO.Ports;
using System.Text;
using Xunit;

namespace Devices.Tests
{
    /// <summary>
    /// Serial scales over a socat pty pair: the test plays the scale on one end, and on the other end
    /// plays the POS as its scale controllers join the drivers. Frames starting with "t:" are ASCII text.
    /// </summary>
    public class SerialScaleTests
    {
        static string Bytes(string frame) =>
            frame.StartsWith("t:") ? Hex.Of(Encoding.ASCII.GetBytes(frame.Substring(2))) : frame;

        const string Norvonex = "0102" + "2020312E323530" + "2020" + "2020302E333030" + "2020" + "28" + "0D0A03";
        const string Os2x = "AB0000000083" + "00000000" + "000C" + "3A" + "010100000000" + "04D2000000C8" + "F6B8";
        const string Barsit = "0102202020312E32353020202001" + "2020312E323530206B672004";
        const string QuanotraFrame = "01024E2020312E3233356B67202004";

        /// <summary>
        /// Receive mode (ElectronicScaleReceive owns the port): timeouts from the driver, init and
        /// frequency orders written at start, each DataReceived handed to the driver, then its tare and
        /// zero orders written. On Mono the threshold cannot be set and the event is raised by the pump.
        /// </summary>
        [Theory]
        [InlineData("RensaTix", "RensaTixReceive", "0A0D3031323530", "{ weight = 01250, DeviceName = RensaTix }", "", "")]
        [InlineData("G360", "G360Receive", "t:=052.100", "{ Weight = 1250, Name = G360 }", "", "")]
        [InlineData("NORVONEX", "NORVONEXReceive", Norvonex,
            "{ netWeight = 1250, tareWeight = 300, tareStatus = 1, stable = 1, type = NORVONEX }", "1B01021B00030A", "1B02010000060E" + "5A")]
        [InlineData("QuanotraOS2X", "QuanotraOS2XReceive", Os2x, "{ res = 1234, res2 = 200, err = 1, state = 1, _Name = QuanotraOS2X }",
            "3C44423E09" + "AB0000000080010A0000000036", "AB00000000800400000000002F" + "AB00000000800300000000002E")]
        [InlineData("YingTuo", "YingTuoReceive", "55AA0701000000" + "04D200",
            "{ NetWeight = 1234, TareWeight = 0, TareStatus = 0, Stable = 1, From = YingTuo }", "", "55AA020305" + "55AA020406")]
        [InlineData("YingTuo", "YingTuoReceive", "55AA0F01000000" + "04D2000000C80000000000",
            "{ NetWeight = 1234, TareWeight = 200, TareStatus = 1, Stable = 1, From = YingTuo }", "", "55AA020305" + "55AA020406")]
        [InlineData("ACS_A", "ACS_AReceive", "t:  1.250 kg\r\n", "{ weight = 1.250, type = ACS_A }", "", "")]
        [InlineData("ACS_A", "DefaultReceive", "t:  1.250 kg\r\n", "{ weight = 1.250, type = ACS_A_Default }", "", "")]
        [InlineData("WINTECS363", "WINTECS363Receive", "t:ST,G+ 1.250kg\r\n", "{ Content = 1250, Port = WINTECS363 }", "", "")]
        [InlineData("BARSIT", "BARSITReceive", Barsit,
            "{ weight = 1250, total = 1250, isstable = 1, symbol = 0, type = BARSIT }", "16", "7E00E59B7F" + "7E00E49A7F")]
        [InlineData("Selnovio", "SelnovioReceive", "AA55" + "00000000000000000000" + "D20400010000D7", "{ Weight = 1234, Stable = 1, Name = Selnovio }", "", "")]
        [InlineData("Selnovio", "SelnovioReceive", "AA55" + "00000000000000000000" + "38FFFF10000046", "{ Weight = -200, Stable = 0, Name = Selnovio }", "", "")]
        [InlineData("LORBETRO", "LORBETROReceive", "02" + "303030323530" + "6B6720200D" + "3030303030300D", "{ NetWeight = 250, DeviceType = LORBETRO }", "0243030D", "")]
        [InlineData("TOLEDO", "TOLEDOReceive", "t:\u00021 0  0123500000000000000\u0003", "(1235, TOLEDO)", "0402313003", "")]
        [InlineData("privenia", "priveniaReceive", "t:=000.100,001.235KG,N,G,S,40\r\n",
            "{ Weight = 1235, Tare = 100, IsStable = 1, IsGross = 0, tag = privenia }", "", "540D0A" + "5A0D0A")]
        [InlineData("privenia", "priveniaReceive", "t:=000.100,001.235KG,N,N,S,40\r\n",
            "{ Weight = 1235, Tare = 100, IsStable = 1, IsGross = 1, tag = privenia }", "", "510D0A" + "5A0D0A")]
        [InlineData("privenia", "priveniaReceive", "t:=     00.10,     01.25KGS,N,G,S,40\r\n",
            "{ Weight = 1250, Tare = 100, IsStable = 1, IsGross = 0, tag = privenia }", "", "540D0A" + "5A0D0A")]
        [InlineData("Quanotra", "QuanotraReceive", QuanotraFrame, "{ Weight = 1235, Name = Quanotra }", "3C50423E09" + "AB0000000080010A0000000036", "")]
        public void ReceiveClassParsesPushedFrames(string brand, string cls, string frame, string expected, string startOrders, string tareZeroOrders)
        {
            var dll = Driver.Of(brand, cls);
            using (var pty = new PtyPair())
            using (var port = new SerialPort(pty.App, 9600, Parity.None, 8, StopBits.One))
            {
                port.ReadTimeout = dll.Call<int>("GetReadTimeOut");
                port.WriteTimeout = dll.Call<int>("GetWriteTimeOut");
                object reading = null;
                port.DataReceived += (sender, e) => reading = dll.Call("DataReceived", sender, e);
                port.Open();
                Write(port, dll.Call("GetInitOrder"));
                Write(port, dll.Has("GetFrequencyOrder") ? dll.Call("GetFrequencyOrder") : null);
                Assert.Equal(startOrders, pty.Heard(startOrders));
                if (dll.Has("ClearCache"))
                    dll.Call("ClearCache");

                var threshold = dll.Call<int>("GetReceiveBufferSize");
                pty.Stream(Bytes(frame), threshold);
                Pump.Run(() => port, threshold, () => reading != null);
                Assert.Equal(expected, reading?.ToString());

                Write(port, dll.Call("GetTareOrder"));
                Write(port, dll.Call("GetZeroOrder"));
                Assert.Equal(startOrders + tareZeroOrders, pty.Heard(startOrders + tareZeroOrders));
            }
        }

        static void Write(SerialPort port, object order)
        {
            if (order is byte[] bytes)
                port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The drivers' own event-driven classes (SetDevice, GetWeightLoop, Listener), which the POS does
        /// not load. On Mono SetDevice fails at ReceivedBytesThreshold after it has made the port, so its
        /// open-and-init check never reaches the scale; GetWeightLoop's start order (SendProtocolOrder) does.
        /// </summary>
        [Theory]
        [InlineData("RensaTix", "RensaTix", "0A0D3031323530", "", "{ weight = 01250 }")]
        [InlineData("G360", "G360", "t:=052.100", "", "{ Weight = 1250 }")]
        [InlineData("NORVONEX", "NORVONEX", Norvonex, "1B01021B00030A",
            "{ netWeight = 1250, tareWeight = 300, tareStatus = 1, stable = 1, type = NORVONEX }")]
        [InlineData("ACS_A", "ACS_A", "t:  1.250 kg\r\n", "", "{ weight =   1.250 kg }")]
        [InlineData("WINTECS363", "WINTECS363", "t:ST,G+ 1.250kg\r\n", "", "{ Content = 1250 }")]
        [InlineData("BARSIT", "BARSIT", Barsit, "16", "{ weight = 1250 }")]
        [InlineData("LORBETRO", "LORBETRO", "02" + "303030323530" + "6B6720200D" + "3030303030300D", "0243030D", "{ TxWeight = 250 }")]
        [InlineData("TOLEDO", "TOLEDO", "t:\u00021 0  0123500000000000000\u0003", "0402313003", "(1235)")]
        [InlineData("privenia", "privenia", QuanotraFrame, "", "{ Weight = 1235 }")]
        [InlineData("Quanotra", "Quanotra", QuanotraFrame, "3C50423E09", "{ Weight = 1235, Name = Quanotra }")]
        public void EventClassReportsPushedFrames(string brand, string cls, string frame, string startOrder, string expected)
        {
            var dll = Driver.Of(brand, cls);
            using (var pty = new PtyPair())
            {
                var readings = dll.Listen();
                try { dll.Call("SetDevice", pty.App, "9600", "None", "8", "One"); }
                catch (NotImplementedException) { } // Quanotra rethrows the threshold failure
                if (dll.Target.GetType().GetProperty("SendProtocolOrder") != null)
                    dll.Set("SendProtocolOrder", true);
                dll.Call("GetWeightLoop");
                Assert.Equal(startOrder, pty.Heard(startOrder));

                var threshold = (int)dll.Target.GetType().GetProperty("ReceivedBytes").GetValue(dll.Target);
                pty.Stream(Bytes(frame), threshold);
                Pump.Run(() => dll.Port, threshold, () => readings.Last != null);
                Assert.Equal(expected, readings.Last);
                dll.Call("CloseCom");
            }
        }

        [Fact]
        public void NorvonexZeroAndTareOrdersFollowTheLastFrame()
        {
            var dll = Driver.Of("NORVONEX", "NORVONEX");
            using (var pty = new PtyPair())
            {
                var readings = dll.Listen();
                dll.Call("SetDevice", pty.App, "9600", "None", "8", "One");
                dll.Call("GetWeightLoop");
                pty.Stream(Norvonex, 48);
                Pump.Run(() => dll.Port, 48, () => readings.Last != null);
                dll.Call("SetScaleZero");
                dll.Call("SetScaleTare");
                Assert.Equal("5A" + "1B02010000060E", pty.Heard("5A1B02010000060E"));
                dll.Call("CloseCom");
            }
        }

        /// <summary>
        /// Polled scales (weightmode "1", ElectronicScaleSend): SetDevice, Listener, GetWeightLoop; the
        /// scale answers each weigh request; tare and zero go out as the driver's orders.
        /// QuanotraOS2XSend: on Mono SetDevice stops at ReceivedBytesThreshold after opening, so its init,
        /// switch and weigh start sequence (ResetPort) is not sent; polling works without it.
        /// </summary>
        [Theory]
        [InlineData("QuanotraOS2X", "QuanotraOS2XSend", "AB00000000800200000000002D", Os2x,
            "{ Msg = 1234, Ws = 200, Percentage = 1, Rdist = 1, Des = QuanotraOS2X }", "AB00000000800400000000002F" + "AB00000000800300000000002E")]
        [InlineData("BARSIT", "BARSITSend", "13", Barsit,
            "{ weight = 1250, total = 1250, isstable = 1, symbol = 0, type = BARSIT }", "7E00E59B7F" + "7E00E49A7F")]
        [InlineData("Alrilia", "AlriliaSend", "50", "022B30312E3235306B670D", "{ NetworkWeight = 1250, Id = Alrilia }", null)]
        [InlineData("Quanotra", "QuanotraSend", "11", QuanotraFrame, "{ Weight = 1235, Name = Quanotra }", null)]
        public void SendClassPollsTheScale(string brand, string cls, string request, string reply, string expected, string tareZeroOrders)
        {
            var dll = Driver.Of(brand, cls);
            using (var pty = new PtyPair())
            {
                pty.Answer(request, reply);
                Assert.True(dll.Call<bool>("SetDevice", pty.App, "9600", "None", "8", "One", "50"));
                var readings = dll.Listen();
                dll.Call("GetWeightLoop");
                Assert.Equal(expected, readings.WaitFor(expected));
                Assert.Equal(tareZeroOrders != null, dll.Has("SetScaleTare"));
                if (tareZeroOrders != null)
                {
                    dll.Call("SetScaleTare");
                    dll.Call("SetScaleZero");
                    Assert.Contains(tareZeroOrders, pty.Heard(tareZeroOrders));
                }
                dll.Call("CloseCom");
            }
        }

        /// <summary>
        /// A reply that does not start a frame makes the driver restart the scale (ResetPort). On Mono this
        /// is where its start sequence shows, since SetDevice stops at ReceivedBytesThreshold before it.
        /// </summary>
        [Theory]
        [InlineData("QuanotraOS2X", "QuanotraOS2XSend", "AB00000000800200000000002D", "00",
            "3C44423E09" + "AB00000000800100000000002C" + "AB00000000800200000000002D")]
        [InlineData("Quanotra", "QuanotraSend", "11", "000000000000000000000000000000", "3C414C3E09" + "11")]
        public void SendClassRestartsTheScaleAfterABadReply(string brand, string cls, string request, string reply, string restart)
        {
            var dll = Driver.Of(brand, cls);
            using (var pty = new PtyPair())
            {
                pty.Answer(request, reply);
                Assert.True(dll.Call<bool>("SetDevice", pty.App, "9600", "None", "8", "One", "50"));
                dll.Listen();
                dll.Call("GetWeightLoop");
                Assert.StartsWith(request + restart, pty.Heard(request + restart));
                dll.Call("CloseCom");
            }
        }
    }
}
