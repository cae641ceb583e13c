/*
 * Turns commodity records into text frames for the raw TCP path, one frame per item, then into
 * bytes. Both Resolve overloads build the same fixed-layout string, one from a CommodityEntity
 * list and one from PluMessageEntity XML elements. They pad numbers with formatCode and encode
 * names with wordCheck and getWordCode. Items that fail a range or digit check, or throw while
 * being encoded, are left out of the result and reported through the callback.
 * convertStringToBytesForTMC turns each finished string into one byte per character, followed by a
 * line ending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Device.ACS_TM_weltedorDll
{
    /// <summary>
    /// Every field is text and each consumer parses it itself. indate and tare start as "0", so an
    /// entity that never sets them formats them as zeros.
    /// </summary>
    public class CommodityEntity
    {
        public string plu { get; set; }
        public string barcode { get; set; }
        public string price { get; set; }
        public string type { get; set; }
        public string commodityName { get; set; }
        public string indate { get; set; } = "0";
        public string tare { get; set; } = "0";
    }

    public class ResolveCommodity
    {
        /// <summary>
        /// The frame holds, in order: "!0V", the PLU as 4 digits, "A", the barcode as 7 digits and
        /// the price in cents as 6 digits. Then come type verbatim, six zeros, indate as 3 digits,
        /// the department twice, zeros, tare as 5 digits, more zeros, and the name code after each
        /// of B, C and D, closed by "E". For plu "12", barcode "6901234" and price "3.5", the frame
        /// starts "!0V0012A6901234000350".
        /// </summary>
        public List<byte[]> Resolve(List<CommodityEntity> list, string department, Action<Object> faills)
        {
            List<byte[]> lst = new List<byte[]>();
            List<Object> fail = new List<Object>();

            list.ForEach(i =>
            {
                try
                {
                    StringBuilder sb = new StringBuilder("!0V");

                    // The PLU must parse to 1..9999, so "0" or "10000" is rejected. Non-numeric
                    // text throws into the catch, which rejects the item as well.
                    if (int.Parse(i.plu) > 9999 || int.Parse(i.plu) < 1)
                    {
                        fail.Add(i);
                        return;
                    }
                    sb.Append(formatCode(i.plu, 4));
                    sb.Append("A");

                    // The first character must be 0-9 and the rest digits, so "69-01" or an empty
                    // barcode is rejected. A null barcode throws and is rejected in the catch.
                    Regex rex = new Regex("^[0-9]\\d*$");
                    if (!rex.Match(i.barcode).Success)
                    {
                        fail.Add(i);
                        return;
                    }
                    sb.Append(formatCode(i.barcode, 7));
                    // The price becomes whole cents, e.g. "12.34" gives 1234 and then "001234".
                    // float.Parse follows the current culture's decimal separator.
                    sb.Append(formatCode(Math.Round((float.Parse(i.price) * 100)).ToString() ?? "", 6));
                    // type goes in verbatim, so its length shifts the position of every later
                    // field.
                    sb.Append(i.type);
                    sb.Append("000000");
                    sb.Append(formatCode(i.indate, 3));
                    sb.Append(department);
                    sb.Append(department);
                    sb.Append("0000000000000");
                    sb.Append(formatCode(i.tare, 5));
                    sb.Append("00");
                    sb.Append("00");
                    sb.Append("000000000000000000000000");
                    sb.Append("B");
                    // The same truncated name code is written after B, C and D. A null name throws
                    // inside wordCheck and rejects the item.
                    sb.Append(wordCheck(i.commodityName));
                    sb.Append("C");
                    sb.Append(wordCheck(i.commodityName));
                    sb.Append("D");
                    sb.Append(wordCheck(i.commodityName));
                    sb.Append("E");


                    lst.Add(convertStringToBytesForTMC(sb.ToString()));
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Resolve err", ex);
                    fail.Add(i);
                }
            });
            faills?.Invoke(fail);
            return lst;
        }

        /// <summary>
        /// Differs from the list overload in three ways. The PLU must be 1..4000, "22" is written
        /// in place of the first department copy, and each rejected element goes to listener as
        /// soon as it fails, so listener may run many times or never. A missing child element makes
        /// .Value throw, which rejects only that element; errors outside the per-element loop reach
        /// the caller.
        /// </summary>
        public List<byte[]> Resolve(XElement element, string department, Action<XElement> listener)
        {
            List<byte[]> lst = new List<byte[]>();
            try
            {
                element.Elements("PluMessageEntity").ToList().ForEach(i =>
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder("!0V");

                        if (int.Parse(i.Element("plu").Value) > 4000 || int.Parse(i.Element("plu").Value) < 1)
                        {
                            listener?.Invoke(i);
                            return;
                        }
                        sb.Append(formatCode(i.Element("plu").Value, 4));
                        sb.Append("A");

                        Regex rex = new Regex("^[0-9]\\d*$");
                        if (!rex.Match(i.Element("barcode").Value).Success)
                        {
                            listener?.Invoke(i);
                            return;
                        }
                        sb.Append(formatCode(i.Element("barcode").Value, 7));
                        sb.Append(formatCode(Math.Round((float.Parse(i.Element("price").Value) * 100)).ToString() ?? "", 6));
                        sb.Append(i.Element("type").Value);
                        sb.Append("000000");
                        sb.Append(formatCode(i.Element("indate").Value, 3));
                        sb.Append("22");
                        sb.Append(department);
                        sb.Append("0000000000000");
                        sb.Append(formatCode(i.Element("tare").Value, 5));
                        sb.Append("00");
                        sb.Append("00");
                        sb.Append("000000000000000000000000");
                        sb.Append("B");
                        sb.Append(wordCheck(i.Element("commodityName").Value));
                        sb.Append("C");
                        sb.Append(wordCheck(i.Element("commodityName").Value));
                        sb.Append("D");
                        sb.Append(wordCheck(i.Element("commodityName").Value));
                        sb.Append("E");


                        lst.Add(convertStringToBytesForTMC(sb.ToString()));
                    }
                    catch (Exception)
                    {
                        listener?.Invoke(i);
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lst;
        }


        /// <summary>
        /// Each character is formatted as upper-case hex, parsed back by HexStringToByte, and the
        /// first resulting byte is kept, e.g. '!' (0x21) gives "21" and then 0x21. The result is
        /// three bytes longer than the text: 0x0D and 0x0A follow it, and the last byte stays 0.
        /// </summary>
        public byte[] convertStringToBytesForTMC(string str)
        {
            char[] arrays = str.ToCharArray();
            byte[] datas = new byte[arrays.Length];
            for (int i = 0; i < arrays.Length; i++)
            {
                byte[] dataOne = HexStringToByte(string.Format("{0:X}", Convert.ToInt32(arrays[i])));

                datas[i] = dataOne[0];
            }
            int len = datas.Length;

            byte[] result = new byte[len + 3];
            for (int i = 0; i < len; i++)
            {
                result[i] = datas[i];
            }
            result[len] = 0x0d;
            result[len + 1] = 0x0a;
            return result;
        }

        /// <summary>
        /// Reads hex digit pairs high nibble first, e.g. "3F" gives 0x3F. A single trailing digit
        /// is ignored, so "A" yields an empty array.
        /// </summary>
        public byte[] HexStringToByte(string hex)
        {
            int len = hex.Length / 2;
            byte[] result = new byte[len];
            char[] achar = hex.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                int pos = i * 2;
                result[i] = (byte)(toByte(achar[pos]) << 4 | toByte(achar[pos + 1]));
            }
            return result;
        }
        /// <summary>
        /// Pads the left with zeros or keeps only the last count characters: ("12", 4) gives
        /// "0012", ("6901234567", 7) gives "1234567", and null gives all zeros.
        /// </summary>
        private string formatCode(string code, int count)
        {
            if (code == null)
            {
                code = "";
            }
            var sb = new StringBuilder(code);
            if (count > code.Length)
            {
                for (int i = 0; i < count - code.Length; i++)
                {
                    sb.Insert(0, "0");
                }
            }
            else
            {
                sb.Remove(0, code.Length - count);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps at most the first 9 characters, so a 12-character name loses its last 3.
        /// </summary>
        private string wordCheck(string commodityName)
        {
            if (commodityName.Length > 9)
            {
                commodityName = commodityName.Substring(0, 9);
            }
            return getWordCode(commodityName);
        }

        /// <summary>
        /// Works on GBK bytes. A byte of 160 or more adds x−160 as two digits, so a double-byte
        /// GB2312 character becomes its zone and position numbers. A smaller byte adds x−32 after
        /// "03", e.g. 'A' (65) gives "0333" and '1' (49) gives "0317". Bytes below 32, and bytes
        /// from 132 to 159, add nothing. An exception leaves the digits built so far.
        /// </summary>
        private string getWordCode(string word)
        {
            string returnWord = "";
            try
            {
                byte[] byStr = System.Text.Encoding.GetEncoding("GBK").GetBytes(word);
                for (int i = 0; i < byStr.Length; i++)
                {
                    int x = Convert.ToInt32(byStr[i]);
                    int y = x - 160;
                    if (y < 0)
                    {
                        y = x - 32;
                        if (y < 0)
                        {
                            continue;
                        }
                        if (y < 10)
                        {
                            returnWord = returnWord + "030" + y;
                        }
                        if (y >= 10 && y < 100)
                        {
                            returnWord = returnWord + "03" + y;
                        }
                    }
                    else
                    {
                        if (y > 0 && y < 10)
                        {
                            returnWord = returnWord + "0" + y;
                        }
                        else
                        {
                            returnWord = returnWord + y;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnWord;
        }

        private int toByte(char c)
        {
            // A character outside 0-9A-F gives IndexOf −1, and the byte cast turns that into 255.
            byte b = (byte)"0123456789ABCDEF".IndexOf(c);
            return b;
        }
    }
}
