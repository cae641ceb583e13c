/*
 * Builds a byte command from a type and a decimal amount: ConvertOrder picks a hex prefix by type,
 * StringFloatFormat scales the amount to hundredths, AmountToOrder gives each digit its own byte,
 * and HexToByte turns the joined hex text into bytes.
 */
using System;
using System.Text;

namespace Device.P_102Dll
{
    public class P_102
    {
        public byte[] ConvertOrder(string type, string amount)
        {
            string s = string.Empty;
            amount = amount.StringFloatFormat();
            switch (type)
            {
                // Only types "1" to "4" carry an amount; any other type, null included, yields the
                // single byte 0C.
                case "1":
                    s = "1B4111" + AmountToOrder(amount);
                    break;
                case "2":
                    s = "1B4118" + AmountToOrder(amount);
                    break;
                case "3":
                    s = "1B4112" + AmountToOrder(amount);
                    break;
                case "4":
                    s = "1B4114" + AmountToOrder(amount);
                    break;
                default:
                    s = "0C";
                    break;
            }
            return HexToByte(s);
        }

        public byte[] HexToByte(string hexString)
        {
            // Reads two hex digits per byte, drops an odd trailing character, and makes
            // Convert.ToByte throw FormatException on a non-hex pair.
            byte[] returnBytes = new byte[hexString.Length / 2];

            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public string AmountToOrder(string amount)
        {
            if (amount.Length > 7)
                return "0A0A0A0A0A0A0A";

            // Pads to seven characters with 'A' and puts "0" before each, so "1234" gives
            // "0A0A0A01020304" with 0A as fill; amounts longer than seven digits become all fill.
            amount = amount.PadLeft(7, 'A');
            string s = string.Empty;
            foreach (var c in amount.ToCharArray())
            {
                s += "0" + c.ToString();
            }
            return s;
        }
        /// <summary>
        /// 字符串转16进制字符串
        /// </summary>
        /// <param name="_str"></param>
        /// <returns></returns>
        public string StringToHex16String(string _str)
        {
            byte[] b = Encoding.UTF8.GetBytes(_str);
            string r = string.Empty;

            for (int i = 0; i < b.Length; i++)
            {
                r += Convert.ToString(b[i], 16).PadLeft(2, '0');
            }

            return r.ToUpper();
        }
    }
}
