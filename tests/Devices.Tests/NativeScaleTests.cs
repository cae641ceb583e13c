using Xunit;

namespace Devices.Tests
{
    /// <summary>
    /// Scales behind a vendor library (stubs/native: pos_ad for Hisense, TOLEDO_Plus_U2 and Digi,
    /// SensorDll for Quanotra OS2), driven as ElectronicScaleSend drives them: SetDevice, Listener,
    /// GetWeightLoop, then zero with 20 g on the pan, tare a 100 g container, weigh 1235 g net;
    /// the cash drawer opens through OpenBox where the driver has one that reaches the board.
    /// </summary>
    public class NativeScaleTests
    {
        [Theory]
        [InlineData("Hisense", "HisenseSend", "04", "{ Weight = 1235, Tare = 100, NetWeighingState = 0, ZeroState = 0, DataType = Hisense }", true)]
        [InlineData("TOLEDO_Plus_U2", "TOLEDO_Plus_U2Send", "05",
            "{ weight = 1235, tare = 100, almosting = 0, zeroing = 1, rawcmd = TOLEDO_Plus_U2 }", true)]
        [InlineData("Digi", "DigiSend", "02", "{ wt = 1235, swt = 100, lsg = 0, cs_id = 0, brand = Digi }", false)]
        [InlineData("QuanotraOS2X", "OS2Send", "S", "{ res = 1.235, res2 = 0.100, err = 1, state = 1, _Name = QuanotraOS2 }", false)]
        [InlineData("QuanotraOS2X", "OS2Receive", "F", "{ res = 1.235, res2 = 0.100, err = 1, state = 2, _Name = QuanotraOS2 }", false)]
        public void VendorLibraryScaleWeighsTaresAndZeroes(string brand, string cls, string status, string expected, bool drawer)
        {
            var dll = Driver.Of(brand, cls);
            using (var dev = new DevDir())
            using (var pty = new PtyPair())
            {
                dev.Pan(status, 20);
                Assert.True(dll.Call<bool>("SetDevice", pty.App, "9600", "None", "8", "One", "50"));
                var readings = dll.Listen();
                dll.Call("GetWeightLoop");
                dll.Call("SetScaleZero");
                dev.Pan(status, 120);
                dll.Call("SetScaleTare");
                dev.Pan(status, 1355);
                Assert.Equal(expected, readings.WaitFor(expected));
                if (dll.Has("OpenBox"))
                    Assert.True(dll.Call<bool>("OpenBox", new byte[] { 0x1B, 0x70, 0x00, 0x3C, 0xFF }));
                Assert.Equal(drawer ? "open\n" : "", dev.Read("drawer"));
                dll.Call("CloseCom");
            }
        }

        [Theory]
        [InlineData("OS2Send")]
        [InlineData("OS2Receive")]
        public void QuanotraOs2SetupWithABadBaudRateFails(string cls)
        {
            var dll = Driver.Of("QuanotraOS2X", cls);
            using (new DevDir())
            using (var pty = new PtyPair())
            {
                Assert.False(dll.Call<bool>("SetDevice", pty.App, "9600a", "None", "8", "One", "50"));
            }
        }

        [Fact]
        public void HisenseZeroWithoutTheBoardReportsConnectionFailure()
        {
            var dll = Driver.Of("Hisense", "HisenseSend");
            using (new DevDir())
            {
                dll.Call("SetDevice", "", "", "", "", "", "50");
                Assert.Equal("连接失败", Assert.Throws<System.Exception>(() => dll.Call("SetScaleZero")).Message);
            }
        }
    }
}
