/*
 * Turns one PluMessageEntity (PLU number, barcode, price, sale type, shelf life, tare, name) into
 * the command strings that several device protocols expect, and sends raw bytes over a socket. The
 * single-record builders check the PLU range and a digits-only barcode, then append fixed-width
 * fields that formatCode zero-pads or cuts; any parse error or null access yields an empty string
 * instead of an exception. Commodity2PLUCommand drops records with bad barcodes from the caller's
 * list and hands the rest to RecursiveGetPlucommand. That method emits one hex packet per group of
 * up to four records, each with a header CRC, a body CRC and a rising index, and it empties the
 * list as it goes.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Components
{
    public class CommodityToPLUUtils
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds a "!0W" command in which each field is followed by a tag letter from A to J. It
        /// returns an empty string when the PLU is outside 0 to 4000, the barcode is not all
        /// digits, the tare is outside 0 to 15000, or any parse or null access throws.
        /// </summary>
        public static string CommodityToPLU(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder mPLUCode = new StringBuilder("!0W");//开头指令

                // int.Parse throws on a null or non-numeric PLU, and the catch turns that into an
                // empty string. PLU 0 is accepted here, while CommodityToPLU_BLS and
                // CommodityToPLU_sigang_plu require at least 1.
                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 0)
                {
                    return "";
                }
                // The tag letter comes after its field, so the four-digit PLU precedes "A"; for
                // example, PLU "12" becomes "0012A".
                mPLUCode.Append(formatCode(pluMessageEntity.plu, 4));//PLU  "A"紧跟4个字符
                mPLUCode.Append("A");
                // The barcode must start with 0-9 and continue with decimal digits only. A null
                // barcode makes Match throw, and the catch returns an empty string.
                Regex rx3 = new Regex("^[0-9]\\d*$");

                if (!rx3.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // A barcode longer than six digits keeps only its last six; for example,
                // "6901234567" gives "234567".
                mPLUCode.Append(formatCode(pluMessageEntity.barcode, 6));//条码 "B"紧跟6个字符
                mPLUCode.Append("B");
                // The price is read as a float and scaled to cents: "3.5" gives 350, written as
                // "00350". Convert.ToInt32 rounds to the nearest integer, with ties going to even.
                // float.Parse uses the current culture, so the decimal separator must match it.
                mPLUCode.Append(formatCode((Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100)).ToString() ?? "", 5));//单价 "C"紧跟5个字符
                mPLUCode.Append("C");
                // The sale type is appended as given, with no padding. Any length other than one
                // character shifts every later field.
                mPLUCode.Append(pluMessageEntity.type);//售卖方式 "D"紧跟1个字符
                mPLUCode.Append("D");
                // Shelf life is padded to three digits ("7" gives "007"); a null value gives
                // "000".
                mPLUCode.Append(formatCode(pluMessageEntity.indate, 3));//保质期 "E"紧跟3个字符
                mPLUCode.Append("E");
                mPLUCode.Append("22");//自定义，必为22
                mPLUCode.Append("F");
                // The tare check runs after the earlier fields are built, but an out-of-range or
                // non-numeric tare still discards the whole command.
                if (int.Parse(pluMessageEntity.tare) > 15000 || int.Parse(pluMessageEntity.tare) < 0)
                {
                    return "";
                }
                mPLUCode.Append(formatCode(pluMessageEntity.tare, 5));//包装量 "G"紧接着5个字符
                mPLUCode.Append("G");
                mPLUCode.Append("0");//包装类型 "H"一个字符
                mPLUCode.Append("H");
                // wordCheck cuts the name to nine characters before StringConvert.getWordCode
                // converts it. A null name throws there and ends in the catch below.
                mPLUCode.Append(wordCheck(pluMessageEntity.commodityName));//商品名称
                mPLUCode.Append("00I");
                mPLUCode.Append("00000000");//自定义字符 "J"10个字符
                mPLUCode.Append("00J");
                return mPLUCode.ToString();
            }
            catch
            {
                // Every failure, including a null entity, returns an empty string rather than
                // throwing, so callers must test for it.
                return "";
            }
        }
        /// <summary>
        /// 获取PLU码
        /// </summary>
        /// <returns></returns>
        public static string CommodityToPLU_BLS(PluMessageEntity pluMessageEntity)
        {
            try
            {
                // Unlike CommodityToPLU, only the PLU is followed by a tag here. The fields after
                // "A" are packed back to back at fixed widths until tag "B".
                StringBuilder mPLUCode = new StringBuilder("!0V");//开头指令

                // Here the PLU must be between 1 and 4000.
                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 1)
                {
                    return "";
                }
                mPLUCode.Append(formatCode(pluMessageEntity.plu, 4));//PLU  "A"紧跟4个字符
                mPLUCode.Append("A");
                Regex rx3 = new Regex("^[0-9]\\d*$");
                if (!rx3.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // The barcode keeps its last seven digits or is zero-padded to seven; for example,
                // "6901234567" gives "1234567".
                mPLUCode.Append(formatCode(pluMessageEntity.barcode, 7));//条码 7个字符
                // Math.Round rounds the float times 100 to the nearest integer, with ties going to
                // even, and the whole value prints without decimals: "12.34" gives 1234, written
                // as "001234".
                mPLUCode.Append(formatCode((Math.Round((float.Parse(pluMessageEntity.price) * 100))).ToString() ?? "", 6));//单价 6个字符
                // The sale type is unpadded, as in CommodityToPLU.
                mPLUCode.Append(pluMessageEntity.type);//售卖方式 1个字符
                mPLUCode.Append("000000");//特价 6个字符
                mPLUCode.Append(formatCode(pluMessageEntity.indate, 3));//有效期 3个字符
                mPLUCode.Append("22");//自定义字符 2个字符
                mPLUCode.Append("22");//自定义字符 2个字符
                mPLUCode.Append("0000000000000");
                // This builder does no range check on tare. A value longer than five digits keeps
                // its last five, and a null value gives "00000".
                mPLUCode.Append(formatCode(pluMessageEntity.tare, 5));//皮重 5个字符
                mPLUCode.Append("00");//自定义字符 2个字符
                mPLUCode.Append("00");//自定义字符 2个字符
                mPLUCode.Append("000000000000000000000000");//自定义字符 24个字符
                mPLUCode.Append("B");
                // The same name, cut to nine characters and converted, is written three times,
                // separated by the tags B, C and D and closed by E.
                mPLUCode.Append(wordCheck(pluMessageEntity.commodityName));//短标题
                mPLUCode.Append("C");
                mPLUCode.Append(wordCheck(pluMessageEntity.commodityName));//长标题
                mPLUCode.Append("D");
                mPLUCode.Append(wordCheck(pluMessageEntity.commodityName));//商品名称
                mPLUCode.Append("E");
                return mPLUCode.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 批量设置PLU码
        /// </summary>
        /// <returns></returns>
        public static List<string> Commodity2PLUCommand(List<PluMessageEntity> pluMessageEntityList, int index)
        {
            // A null input returns this empty list.
            List<string> PLUCommandList = new List<string>();
            if (pluMessageEntityList != null)
            {
                for (int i = 0; i < pluMessageEntityList.Count; i++)
                {
                    PluMessageEntity entity = pluMessageEntityList[i];

                    Regex rx3 = new Regex("^[0-9]\\d*$");
                    // A null barcode makes Match throw. There is no catch in this method, so the
                    // exception reaches the caller.
                    if (!rx3.Match(entity.barcode).Success)
                    {
                        logger.Info("barcode非法---barcode:" + entity.barcode);
                        // The record is removed from the caller's own list. The i-- makes the loop
                        // test the entry that slides into the freed slot, so adjacent bad barcodes
                        // are all caught.
                        pluMessageEntityList.Remove(pluMessageEntityList[i]);
                        i--;
                        continue;
                    }
                }
                // RecursiveGetPlucommand consumes the list, so the caller's list is always empty
                // after this call. index is the number given to the first packet.
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
            return PLUCommandList;
        }

        #region 11位PLU
        /// <summary>
        /// Emits one packet per group of at most four records, taken from the front of the list,
        /// then recurses on the rest with index plus one. For example, 9 records with index 5 add
        /// packets 5, 6 and 7, holding 4, 4 and 1 records.
        /// </summary>
        private static void RecursiveGetPlucommand(List<PluMessageEntity> pluMessageEntityList, int index, List<string> PLUCommandList)
        {
            List<PluMessageEntity> entityList = null;
            // With more than four records left, the first four are copied out and removed from the
            // list. Otherwise entityList is the list itself, and the Clear below empties it, which
            // ends the recursion.
            if (pluMessageEntityList.Count() > 4)
            {
                entityList = pluMessageEntityList.Take(4).ToList();
                pluMessageEntityList.RemoveRange(0, 4);
            }
            else
            {
                entityList = pluMessageEntityList;
            }
            if (entityList.Count() > 0)
            {
                // The header holds a fixed prefix, the packet index, a fixed word, the body length
                // and a CRC16. The CRC is taken before any body text is appended, so it covers the
                // header characters only.
                StringBuilder mPLUCommand = new StringBuilder("03ff43ff");
                mPLUCommand.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                mPLUCommand.Append("00000001");
                // The declared body length is 64 per record, so four records give 256.
                mPLUCommand.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(entityList.Count() * 64), 4)));
                mPLUCommand.Append(HexUtils.Format(false, HexUtils.CRC16(mPLUCommand.ToString()), 4));

                StringBuilder contentCommand = new StringBuilder();
                foreach (PluMessageEntity entity in entityList)
                {
                    try
                    {
                        // The name is encoded as GB2312 bytes and written as hex. If that throws,
                        // for example on a null name, the error is logged and a blank field is
                        // written, so the record keeps its layout.
                        contentCommand.Append(HexUtils.Format(false, StringConvert.ByteArrayToHexString(Encoding.GetEncoding("GB2312").GetBytes(entity.commodityName)), 48));
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        contentCommand.Append(HexUtils.Format(false, "", 48));
                    }
                    // The barcode, and the PLU below, go in as their decimal digit text without
                    // conversion to hex.
                    contentCommand.Append(HexUtils.Format(true, entity.barcode, 12));
                    contentCommand.Append("0000");

                    // The price in cents is converted to hex: "3.5" gives 350, which is "15E". A
                    // parse failure here is not caught and propagates out of the recursion and
                    // Commodity2PLUCommand.
                    contentCommand.Append(HexUtils.SmallPort(HexUtils.Format(true, Convert.ToInt32(float.Parse(entity.price) * 100).ToString("X"), 8)));
                    contentCommand.Append("00000000");
                    contentCommand.Append("00000000");

                    contentCommand.Append(HexUtils.Format(true, entity.plu, 6));
                    contentCommand.Append("00");
                    // Shelf life and tare are converted from decimal to hex when present; for
                    // example, tare "500" gives "1F4". A null or empty value writes a zero field
                    // instead.
                    if (!string.IsNullOrEmpty(entity.indate))
                    {
                        contentCommand.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(entity.indate).ToString("X"), 4)));
                    }
                    else
                    {
                        contentCommand.Append(HexUtils.Format(false, "0", 4));
                    }
                    if (!string.IsNullOrEmpty(entity.tare))
                    {
                        contentCommand.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(entity.tare).ToString("X"), 4)));
                    }
                    else
                    {
                        contentCommand.Append(HexUtils.Format(false, "0", 4));
                    }
                    // Convert.ToInt32 turns a null type into 0 and throws on non-numeric text,
                    // which propagates to the caller.
                    contentCommand.Append(HexUtils.Integer2HexString(Convert.ToInt32(entity.type)));
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("00");
                    contentCommand.Append("000000");
                }
                mPLUCommand.Append(contentCommand);
                // The trailing CRC16 covers only the body characters and is followed by a fixed
                // "00".
                mPLUCommand.Append(HexUtils.CRC16(contentCommand.ToString()) + "00");

                PLUCommandList.Add(mPLUCommand.ToString());
                // The increment reaches only the recursive call below, which numbers the next
                // packet.
                index++;

                entityList.Clear();
            }
            if (pluMessageEntityList.Count > 0)
            {
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
        }
        #endregion

        /// <summary>
        /// Checks the PLU (1 to 4000) and the barcode, then returns only the PLU zero-padded to
        /// eight characters; for example, "25" gives "00000025". Any failure returns an empty
        /// string.
        /// </summary>
        public static string CommodityToPLU_sigang_plu(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder mPLUCode = new StringBuilder();

                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 1)
                {
                    return "";
                }
                Regex rx3 = new Regex("^[0-9]\\d*$");
                if (!rx3.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                mPLUCode.Append(formatCode(pluMessageEntity.plu, 8));
                return mPLUCode.ToString();
            }
            catch
            {
                return "";
            }
        }

        public static string CommodityToPLU_sigang_status(PluMessageEntity pluMessageEntity)
        {
            try
            {
                Regex rx3 = new Regex("^[0-9]\\d*$");
                if (!rx3.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                StringBuilder mPLUCode = new StringBuilder();

                var startStr = "";

                // Type "0" or empty selects one prefix and "1" another. Any other value, including
                // null, leaves the prefix empty, so the result then starts with the price.
                switch (pluMessageEntity.type)
                {
                    case "0":
                        startStr = "08005d2096";
                        break;
                    case "":
                        startStr = "08005d2096";
                        break;
                    case "1":
                        startStr = "09005d2096";
                        break;
                    default:
                        break;
                }
                mPLUCode.Append(startStr);
                // The price in cents is padded to eight digits; for example, "3.5" gives
                // "00000350".
                mPLUCode.Append(formatCode((Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100)).ToString() ?? "", 8));
                mPLUCode.Append("11");
                mPLUCode.Append("05");
                mPLUCode.Append("22");
                // Only the last five barcode digits are kept; for example, "6901234567890" gives
                // "67890".
                mPLUCode.Append(formatCode(pluMessageEntity.barcode, 5));
                mPLUCode.Append("0000000");
                mPLUCode.Append("0181");
                mPLUCode.Append("0000");//产品ID
                // Shelf life and, further down, tare are each zero-padded or cut to four
                // characters.
                mPLUCode.Append(formatCode(pluMessageEntity.indate, 4));
                mPLUCode.Append("0000");
                mPLUCode.Append(formatCode(pluMessageEntity.tare, 4));
                mPLUCode.Append("000000000000000000000000");//长文本产品名
                return mPLUCode.ToString();
            }
            catch
            {
                return "";
            }
        }

        public static string CommodityToPLU_sigang_name(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder mPLUCode = new StringBuilder();

                Regex rx3 = new Regex("^[0-9]\\d*$");
                if (!rx3.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // The name passes through unchanged, without the nine-character cut that wordCheck
                // applies. A null name appends nothing, so the result is an empty string.
                mPLUCode.Append(pluMessageEntity.commodityName);
                return mPLUCode.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sends the bytes, then blocks in Receive until data arrives, the peer closes or a timeout
        /// set on the socket elapses. The reply is only logged.
        /// </summary>
        public static void sendMessage_btye(byte[] buf, System.Net.Sockets.Socket socket)
        {
            try
            {
                logger.Info("send:" + Encoding.Default.GetString(buf));
                socket.Send(buf);//发送消息
                //接受服务器返回的消息
                byte[] result = new byte[1024];
                socket.Receive(result);
                // The whole 1024-byte buffer is decoded, so unused bytes after a short reply
                // appear in the log as null characters. A reply longer than 1024 bytes is read
                // only up to that size.
                string Message = Encoding.Default.GetString(result);
                logger.Info("rev:" + Message);
            }
            catch (Exception e)
            {
                logger.Error("sendMessage_btye error:", e);
                // After logging, the same exception goes back to the caller, so send and receive
                // failures are not hidden.
                throw e;
            }
        }

        /// <summary>
        /// Same as sendMessage_btye, but it neither waits for nor reads a reply.
        /// </summary>
        public static void sendMessage_btye_SDL(byte[] buf, System.Net.Sockets.Socket socket)
        {
            try
            {
                logger.Info("send:" + Encoding.Default.GetString(buf));
                socket.Send(buf);//发送消息
            }
            catch (Exception e)
            {
                logger.Error("sendMessage_btye error:", e);
                throw e;
            }
        }

        /// <summary>
        /// 格式化指令
        /// </summary>
        private static string formatCode(string code, int count)
        {
            if (code == null)
            {
                code = "";
            }
            // Pads with leading zeros up to count or keeps only the last count characters: ("12",
            // 4) gives "0012", and ("123456", 4) gives "3456". A null code counts as empty, giving
            // count zeros.
            StringBuilder mCode = new StringBuilder(code);

            if (count > code.Length)
            {
                // The bound uses code.Length, which stays fixed because only mCode grows.
                for (int i = 0; i < count - code.Length; i++)
                {
                    mCode.Insert(0, "0");
                }
            }
            else
            {
                mCode.Remove(0, code.Length - count);
            }
            return mCode.ToString();
        }

        /// <summary>
        /// 处理商品名称
        /// </summary>
        private static string wordCheck(string commodityName)
        {
            // Names longer than nine characters are cut to their first nine. A null name throws on
            // Length here, and the calling builders' catch turns that into an empty string.
            if (commodityName.Length > 9)
            {
                commodityName = commodityName.Substring(0, 9);
            }
            return StringConvert.getWordCode(commodityName);
        }
    }
}
