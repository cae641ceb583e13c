using Xunit;

namespace Devices.Tests
{
    /// <summary>Customer displays: the bytes DisplayController writes for ConvertOrder(type, amount).</summary>
    public class DisplayTests
    {
        [Theory]
        [InlineData("LED8N", "1", "12.5", "1B7331" + "1B5141" + "31322E3530" + "0D")]
        [InlineData("LED8N", "3", "100", "1B7332" + "1B5141" + "3130302E3030" + "0D")]
        [InlineData("LED8N", "0", "1", "0C")]
        [InlineData("P_102", "1", "5.2", "1B4111" + "0A0A0A0A050200")]
        [InlineData("P_102", "2", "12.34", "1B4118" + "0A0A0A01020304")]
        [InlineData("P_102", "3", "0.29", "1B4112" + "0A0A0A0A000209")]
        [InlineData("P_102", "4", "123456.78", "1B4114" + "0A0A0A0A0A0A0A")]
        [InlineData("DJ_T25C", "2", "3", "1B7334" + "1B5141" + "332E3030" + "0D")]
        [InlineData("DJ_T25C", "4", "0.5", "1B7333" + "1B5141" + "302E3530" + "0D")]
        public void DisplayConvertsAmount(string brand, string type, string amount, string expected)
        {
            Assert.Equal(expected, Hex.Of(Driver.Of(brand, brand).Call<byte[]>("ConvertOrder", type, amount)));
        }
    }
}
