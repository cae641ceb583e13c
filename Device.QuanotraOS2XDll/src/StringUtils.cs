/*
 * Helpers for the scale protocol: hex text conversion and three different checks. Read uses
 * ByteArrayToHexString to turn big-endian byte groups into numbers through hex parsing, and
 * Crc16check to verify reply payloads. Crc16check computes a table-driven 16-bit CRC with
 * polynomial 0x1021, the byte-array CRC16 computes a right-shifting 16-bit CRC with 0xA001, and
 * the string CRC16 only XORs bytes together.
 */
using System.Text;
using System;
using System.Linq;

/// <summary>
/// 这里包含一些基本的转换
/// </summary>
namespace Device.QuanotraOS2XDll
{
    internal class StringUtils
    {

        /// <summary>
        /// Each byte becomes two uppercase hex digits with no separator, so {0x0A, 0xFF} gives
        /// "0AFF"; an empty array gives an empty string.
        /// </summary>
        internal static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 3);
            foreach (byte b in data)
            {
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
            }
            return sb.ToString().ToUpper();
        }
        /// <summary>
        /// Reads two characters per byte, ignoring an odd final character. Only uppercase hex
        /// digits decode as expected, because of how toByte maps characters.
        /// </summary>
        internal static byte[] HexStringToByte(string hex)
        {
            int len = (hex.Length / 2);
            byte[] result = new byte[len];
            char[] achar = hex.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                int pos = i * 2;
                result[i] = (byte)(toByte(achar[pos]) << 4 | toByte(achar[pos + 1]));
            }
            return result;
        }
        internal static int toByte(char c)
        {
            // IndexOf returns -1 for lowercase or non-hex characters, and the byte cast turns that
            // into 255.
            byte b = (byte)("0123456789ABCDEF".IndexOf(c));
            return b;
        }
        /// <summary>
        /// XORs all decoded bytes together when there are more than two, so "010203" gives 1^2^3 =
        /// 0, returned as "00". Two bytes or fewer give an empty string.
        /// </summary>
        public static string CRC16(string s)
        {
            string result = "";
            byte[] arr = HexStringToByte(s);
            if (arr.Length > 2)
            {
                int i = arr[0];
                for (int j = 1; j < arr.Length; j++)
                {
                    i ^= arr[j];
                }
                result = Integer2HexString(i);
            }
            return result;
        }

        /// <summary>
        /// 获取CRC16校验值
        /// </summary>
        /// <param name="bytes">要获取校验值的byte数组</param>
        /// <param name="check">应该获得的校验值</param>
        /// <param name="refin">是否需要倒序</param>
        /// <returns></returns>
        public static bool Crc16check(byte[] bytes, byte[] check, bool refin = false)
        {
            // Uses polynomial 0x1021 and initial value 0, shifts left and applies no final XOR;
            // the 256-entry table is rebuilt on every call.
            ushort poly = 0x1021;                               //CRC16多项式 
            ushort[] table = new ushort[256];                   //余式表
            ushort initValue = 0;                             //初始值
            ushort temp, a;
            ushort crc = initValue;
            for (int i = 0; i < table.Length; i++)
            {
                temp = 0;
                // Each entry is the CRC of byte value i placed in the high byte, worked out bit by
                // bit.
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; j++)
                {
                    if (((temp ^ a) & 0x8000) != 0) temp = (ushort)((temp << 1) ^ poly); else temp <<= 1;
                    a <<= 1;
                }
                table[i] = temp;
            }
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each step looks up the table with the running CRC's top byte XORed with the data
                // byte.
                crc = (ushort)(((crc << 8) ^ table[(crc >> 8) ^ (0xff & bytes[i])]));
            }
            // BitConverter returns the bytes in machine order, low byte first on little-endian
            // hardware, and refin swaps them so the high byte comes first. The comparison goes
            // through hex strings, so check must hold exactly two bytes to match.
            var crcbytes = BitConverter.GetBytes(crc);
            if (refin) crcbytes = new byte[] { crcbytes[1], crcbytes[0] };
            var s1 = ByteArrayToHexString(crcbytes);
            var s2 = ByteArrayToHexString(check);
            return s1.Equals(s2);
        }
        /// <summary>
        /// CRC16校验码校验（通信指令是否有误）
        /// </summary>
        /// <param name="c1">要校验的数据</param>
        /// <param name="c2">应该获得的校验值</param>
        /// <returns>校验是否一致</returns>
        public static bool CRC16(byte[] c1, byte[] c2)
        {
            // Going by the shifts below, L holds the high byte and H the low byte of a register
            // that starts at 0xFFFF; each data byte is XORed into H.
            byte H = 0xFF;   //H 高位
            byte L = 0xFF;  //L低位
            byte P = 0x01;   //取生成多项式 16进制数预留
            byte P1 = 0xA0;  //取生成多项式 16进制数
            for (int i = 0; i < c1.Length; i++)
            {
                H = Convert.ToByte(H ^ c1[i]);
                for (int j = 0; j < 8; j++)
                {
                    byte T = L;  //反复之用
                    byte T1 = H;
                    // Halving both bytes and moving L's old bit 0 into H's bit 7 shifts the 16-bit
                    // register right by one. When the bit shifted out of H was 1, the register is
                    // XORed with 0xA001 (L ^= 0xA0, H ^= 0x01).
                    L = Convert.ToByte(L / 2);
                    H = Convert.ToByte(H / 2);
                    if ((T & 0x01) == 1)//检查最后一位是否为1（将L和0x01进行数位AND运算）
                    {
                        H = Convert.ToByte(H | 0x80);// H->1000 0000 := H or H'80 = (1000 0000) or (1111 1111)
                    }
                    if (Convert.ToByte(T1 & 0x01) == 1)
                    {
                        L = Convert.ToByte(L ^ P1);// L->1010 0000 := (H xor P1) or (1010 0000) xor (1111 1111)
                        H = Convert.ToByte(H ^ P);// H->1111 1110 := H xor P //==(1111 1111)xor(11111111)
                    }
                }
            }
            // The result is compared high byte first, and a null c2 returns false.
            byte[] resD = new byte[2];
            resD[0] = L;
            resD[1] = H;
            return c2 != null && resD.SequenceEqual(c2);
        }

        /// <summary>
        /// Returns uppercase hex padded to an even number of digits, so 0xABC gives "0ABC" and 0
        /// gives "00".
        /// </summary>
        public static string Integer2HexString(int b)
        {
            string result = "";
            string hex = b.ToString("X");
            if (hex.Length % 2 == 1)
            {
                hex = "0" + hex;
            }
            result = hex.ToUpper();
            return result;
        }
    }
}
