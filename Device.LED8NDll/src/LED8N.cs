/*
 * Builds a byte command for an LED display from a type code and an amount. The amount is rounded
 * to two decimals, its UTF-8 bytes are written out as hex text, that text is wrapped in a prefix
 * chosen by type plus a trailing byte, and HexToByte turns the whole hex string back into bytes.
 */
using System;
using System.Text;

namespace Device.LED8NDll
{
    public class LED8N
    {
        /// <summary>
        ///     设置LED为价格值模式,显示成消费状态
        /// </summary>
        /// <param name="amount">交易金额,大于0</param>
        public byte[] ConvertOrder(string type, string amount)
        {
            var strCmd = string.Empty;
            // Normalizes the amount first, so "5" is sent as "5.00" and an empty amount as "0.00".
            amount = ConvertExt.StringFloatFormat(amount);
            switch (type)
            {
                case "1":
                    strCmd = "1B73311B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "2":
                    strCmd = "1B73341B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "3":
                    strCmd = "1B73321B5141" + StringToHex16String(amount) + "0D";
                    break;
                case "4":
                    strCmd = "1B73331B5141" + StringToHex16String(amount) + "0D";
                    break;
                default:
                    // Any other type, including null, yields the single byte 0x0C.
                    strCmd = "0C";
                    break;
            }

            return HexToByte(strCmd);
        }

        public byte[] HexToByte(string hexString)
        {
            // Integer division drops an odd trailing character.
            var bytes = new byte[hexString.Length/2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hexString.Substring(i*2, 2), 16);
            return bytes;
        }

        public string StringToHex16String(string _str)
        {
            var bufUTF8 = Encoding.UTF8.GetBytes(_str);
            var hexText = string.Empty;
            foreach (var b in bufUTF8)
            {
                // No leading zero is added, so pairs stay aligned only for bytes of 0x10 and
                // above, as digits and '.' are: "1.00" gives "312E3030".
                hexText += Convert.ToString(b, 16);
            }
            return hexText.ToUpper();
        }
    }
}
