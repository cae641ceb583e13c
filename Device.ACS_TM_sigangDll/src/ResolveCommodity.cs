/*
 * Turns commodity records into per-item packets for the device. Each overload checks the PLU and
 * builds a hex status string from fixed codes and zero-padded fields. It then hands the PLU,
 * status and name to ConvertStringToBytesForSigang, which frames them into one byte array. The
 * CommodityEntity overload takes the style codes as arguments, skips bad items and reports them
 * together. The XElement overload hard-codes style "05", reports out-of-range PLUs one element at
 * a time, and lets any other error abort the whole conversion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Device.ACS_TM_sigangDll
{
    public class ResolveCommodity
    {
        /// <summary>
        /// uppernibble and lastean are appended as-is as single digits; from SyncCommodity they are
        /// the type and state decoded from the style enum.
        /// </summary>
        public List<byte[]> CommodityToPLUSiGang(List<CommodityEntity> list, string departmentnum, string barcodestyle, string uppernibble, string lastean,Action<object> listener)
        {
            List<byte[]> lst = new List<byte[]>();
            List<object> failcommodities = new List<object>();
            list.ForEach((el) =>
            {
                try
                {
                    // PLUs must lie in 1..999999; a non-numeric PLU makes int.Parse throw, which
                    // the catch below also records as a failure.
                    if (int.Parse(el.plu) > 999999 || int.Parse(el.plu) < 1)
                    {
                        failcommodities.Add(el);
                        return;
                    }
                    // Eight digits become four bytes: "123" → "00000123" → 00 00 01 23.
                    String plu = formatCode(el.plu, 8);
                    StringBuilder sb = new StringBuilder();
                    String goodsstyle = "";
                    // Type "0" or "" selects the first prefix and "1" the second; any other value
                    // appends nothing for this field.
                    switch (el.type)
                    {
                        case "0":
                            goodsstyle = "08005d2096";
                            break;
                        case "":
                            goodsstyle = "08005d2096";
                            break;
                        case "1":
                            goodsstyle = "09005d2096";
                            break;

                    }
                    sb.Append(goodsstyle);
                    // The price is scaled to cents, and Convert.ToInt32 rounds to nearest rather
                    // than truncating. The decimal digits are later read pairwise as hex, so
                    // "12.5" → "00001250" → bytes 00 00 12 50, and a longer price keeps only its
                    // last eight digits.
                    sb.Append(formatCode(Convert.ToInt32(float.Parse(el.price) * 100f).ToString() ?? "", 8));
                    sb.Append("11");
                    sb.Append(barcodestyle);
                    sb.Append(departmentnum);
                    // A longer barcode keeps its rightmost five characters and a shorter one is
                    // left-padded; with the five zeros and the two single digits that follow, this
                    // block stays an even twelve hex digits.
                    sb.Append(formatCode(el.barcode, 5));
                    sb.Append("00000");
                    sb.Append(uppernibble);
                    sb.Append(lastean);
                    sb.Append("0181");
                    sb.Append("0000");
                    // indate and tare are four digits each, so "7" → "0007".
                    sb.Append(formatCode(el.indate, 4));
                    sb.Append("0000");
                    sb.Append(formatCode(el.tare, 4));
                    sb.Append("000000000000000000000000");
                    lst.Add(ConvertStringToBytesForSigang(plu, sb.ToString(), el.commodityName));

                }
                catch (Exception ex)
                {
                    Trace.TraceError("CommodityToPLUSiGang err", ex);
                    failcommodities.Add(el);
                }

            });
            // The listener is called once, even when the failure list is empty.
            listener?.Invoke(failcommodities);
            return lst;
        }


        /// <summary>
        /// 转换为信纲双面磁力条码机四级格式
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public List<byte[]> CommodityToPLUSiGang(XElement element, string departmentnum, string uppernibble, string lastean, Action<XElement> listener)
        {

            List<byte[]> lst = new List<byte[]>();
            try
            {
                element.Elements("PluMessageEntity").ToList().ForEach((el) =>
                {
                    // An out-of-range PLU goes to the listener and the element is skipped; a
                    // missing child element or an unparsable value throws instead.
                    if (int.Parse(el.Element("plu").Value) > 999999 || int.Parse(el.Element("plu").Value) < 1)
                    {
                        listener?.Invoke(el);
                        return;
                    }
                    String plu = formatCode(el.Element("plu").Value, 8);
                    StringBuilder sb = new StringBuilder();
                    String goodsstyle = "";
                    switch (el.Element("type").Value)
                    {
                        case "0":
                            goodsstyle = "08005d2096";
                            break;
                        case "":
                            goodsstyle = "08005d2096";
                            break;
                        case "1":
                            goodsstyle = "09005d2096";
                            break;

                    }
                    sb.Append(goodsstyle);
                    sb.Append(formatCode(Convert.ToInt32(float.Parse(el.Element("price").Value) * 100f).ToString() ?? "", 8));
                    sb.Append("11");
                    // The style code is fixed here rather than passed in.
                    sb.Append("05");
                    sb.Append(departmentnum);
                    sb.Append(formatCode(el.Element("barcode").Value, 5));
                    sb.Append("00000");
                    sb.Append(uppernibble);
                    sb.Append(lastean);
                    sb.Append("0181");
                    sb.Append("0000");
                    sb.Append(formatCode(el.Element("indate").Value, 4));
                    sb.Append("0000");
                    sb.Append(formatCode(el.Element("tare").Value, 4));
                    sb.Append("000000000000000000000000");
                    lst.Add(ConvertStringToBytesForSigang(plu, sb.ToString(), el.Element("commodityName").Value));

                });
            }
            catch (Exception ex)
            {

                // Any error stops the whole conversion, and packets already built for earlier
                // elements are lost with the unreturned list.
                throw ex;
            }
            return lst;
        }


        /// <summary>
        /// 信纲双面磁力条码机数据转换
        /// </summary>
        /// <param name="plu"></param>
        /// <param name="status"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static byte[] ConvertStringToBytesForSigang(String plu, String status, String name)
        {
            byte[] pluByte = String2Byte(plu);

            byte[] statusByte = String2Byte(status);

            char[] chaArr = name.ToCharArray();

            // Names are encoded as GB2312; a null name throws at ToCharArray above, which the list
            // overload records as a failure.
            var commodityname = Encoding.GetEncoding("gb2312").GetBytes(chaArr);
            //从表示长度的第一位开始到最后一位
            var bodylength = pluByte.Length + statusByte.Length + commodityname.Length;
            // The length field counts the body plus 6. With a 4-byte PLU, 40-byte status and
            // 4-byte name, bodylength is 48 and splength is 54, giving "0036" → bytes 00 36.
            var splength = bodylength + 6;//十六进制灯柜的数据长度从 0a 到表示长度的最后一位共为六位数
            var splengthStr = splength.ToString("X").PadLeft(4, '0');

            byte[] splengthByte = String2Byte(splengthStr);
            //主体内容的Byte数组长度
            var allbytes = new byte[bodylength + splengthByte.Length + 0x06];
            // Layout written below: F1 25, PLU, two-byte length, status, 06, one name-length byte,
            // name bytes, 0C.
            allbytes[0] = 0xf1;
            allbytes[1] = 0x25;

            for (int i = 0; i < (pluByte.Length); i++)
            {
                allbytes[i + 2] = pluByte[i];
            }
            for (int i = 0; i < (splengthByte.Length); i++)
            {
                allbytes[i + pluByte.Length + 2] = splengthByte[i];
            }

            for (int i = 0; i < (statusByte.Length); i++)
            {
                allbytes[i + pluByte.Length + splengthByte.Length + 2] = statusByte[i];
            }
            allbytes[pluByte.Length + splengthByte.Length + statusByte.Length + 2] = 0x06;

            // The name length takes a single byte; a name over 255 encoded bytes yields three hex
            // digits, which String2Byte cannot parse and throws on.
            var commoditynamelengthstr = commodityname.Length.ToString("X").PadLeft(2, '0');

            var commoditylength = String2Byte(commoditynamelengthstr);

            //+----------------+----------------------------+------------------+-----------------------+------------+
            //| G(plu) 4 Bytes |L(从表示长度的第一位开始到最后一位) 4 Bytes |P(状态/属性)不定 Bytes| 06 + N | ...... | 0c |
            //+----------------+----------------------------+------------------+-----------------------+------------+
            allbytes[pluByte.Length + splengthByte.Length + statusByte.Length + 3] = commoditylength[0];

            for (int i = 0; i < commodityname.Length; i++)
            {
                allbytes[i + pluByte.Length + splengthByte.Length + statusByte.Length + 4] = commodityname[i];
            }
            allbytes[pluByte.Length + splengthByte.Length + statusByte.Length + commodityname.Length + 4] = 0x0c;

            return allbytes;
        }


        /// <summary>
        /// Reads the string as consecutive pairs of hex digits, e.g. "0181" → 01 81. An odd-length
        /// string makes the last Substring throw, and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] String2Byte(String str)
        {

            byte[] bytes = new byte[str.Length / 2];

            for (int i = 0; i < str.Length; i = i + 2)
            {

                bytes[i / 2] = Convert.ToByte(str.Substring(i, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// 商品数据格式转换
        /// </summary>
        /// <param name="code"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private static String formatCode(String code, int count)
        {
            if (code == null)
            {
                code = "";
            }
            StringBuilder sb = new StringBuilder(code);
            // Shorter codes are left-padded with zeros and longer ones lose leading characters:
            // ("123", 5) → "00123" and ("1234567", 5) → "34567"; null counts as empty, giving all
            // zeros.
            if (count > code.Length)
            {
                for (int i = 0; i < (count - code.Length); i++)
                {
                    sb.Insert(0, "0");
                }
            }
            else
            {
                sb.Remove(0, (code.Length - count));
            }

            return sb.ToString();
        }


    }


}
