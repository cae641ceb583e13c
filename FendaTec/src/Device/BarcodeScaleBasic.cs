/*
 * Builds the text and hex command strings that load commodity (PLU) records into barcode scales,
 * and writes byte commands to a connected socket. Each single-record builder takes one
 * PluMessageEntity and checks that its barcode is all digits; most also check a PLU range. It then
 * lays out fixed-width fields through formatCode or wordCheck and returns an empty string on any
 * rejection or exception. Commodity2PLUCommand filters a list by the same barcode rule and hands
 * it to RecursiveGetPlucommand. That method emits one CRC-framed hex command per batch of up to
 * four records, numbering frames upward from the given index. The send methods take ready byte
 * arrays and only write them, two of them also reading a reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaTec.Models;
using FendaTec.Utils;
using log4net;
using System.Reflection;

namespace FendaTec.Device
{
    /// <summary>
    /// Every member is static and the logger is the only shared field, so the builders need no
    /// setup and can be called in any order.
    /// </summary>
    class BarcodeScaleBasic
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the "!0W" command for one record. The PLU must parse to 0–4000 and the tare to
        /// 0–15000; out-of-range values, a non-digit barcode, or any parse or null failure inside
        /// the try yield an empty string. For plu "12", barcode "201", price "3.5", type "0",
        /// indate "7" and tare "0", the output begins !0W0012A000201B00350C0D007E22F00000G0H.
        /// </summary>
        public static string CommodityToPLU(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder sb = new StringBuilder("!0W");

                //PLU
                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 0)
                {
                    return "";
                }
                //A条码
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                // The pattern needs a leading 0–9 followed only by digit characters, so an empty
                // barcode or one containing letters or spaces is rejected before any field is
                // written.
                if (!regex.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // formatCode pads with leading zeros or keeps only the rightmost digits, so a
                // seven-digit barcode silently loses its first digit in this six-digit A field.
                sb.Append(formatCode(pluMessageEntity.plu, 4));
                sb.Append("A");
                sb.Append(formatCode(pluMessageEntity.barcode, 6));

                //B单价
                sb.Append("B");
                // Price becomes cents: "12.34" times 100 is rounded by Convert.ToInt32 to 1234 and
                // padded to 01234. A price of 1000.00 or more has six digits and is cut to its
                // last five.
                sb.Append(formatCode((Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100)).ToString() ?? "", 5));

                //C称重方式
                sb.Append("C");
                // type is appended with no padding, so this field is as wide as the string passed
                // in.
                sb.Append(pluMessageEntity.type);

                //D保质期
                sb.Append("D");
                sb.Append(formatCode(pluMessageEntity.indate, 3));

                //E小数点位置
                sb.Append("E");
                sb.Append("22");

                //F容差重量/去皮重量
                sb.Append("F");
                // The tare check runs after earlier fields are appended, but the early return
                // discards the builder, so no partial command is ever returned.
                if (int.Parse(pluMessageEntity.tare) > 15000 || int.Parse(pluMessageEntity.tare) < 0)
                {
                    return "";
                }
                sb.Append(formatCode(pluMessageEntity.tare, 5));

                //G有效值
                sb.Append("G");
                sb.Append("0");

                //H商品名称
                sb.Append("H");
                // A null name throws inside wordCheck and the catch turns that into an empty
                // result.
                sb.Append(wordCheck(pluMessageEntity.commodityName));

                //I库存
                sb.Append("00I");
                // The stock and closing fields are constant, so every command ends with
                // 00I0000000000J whatever the record holds.
                sb.Append("00000000");
                sb.Append("00J");

                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Accepts a PLU of 1–4000 (0 is rejected here, unlike CommodityToPLU) and checks the
        /// barcode without including it. It returns only the PLU padded to eight digits, e.g. "25"
        /// becomes 00000025.
        /// </summary>
        public static string CommodityToPLU_sigang_plu(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                //PLU
                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 1)
                {
                    return "";
                }

                //B条码
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                if (!regex.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                
                sb.Append(formatCode(pluMessageEntity.plu, 8));

                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }
        //单个plu称重方式命令
        public static string CommodityToPLU_sigang_status(PluMessageEntity pluMessageEntity)
        {
            try
            {
                //A条码
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                if (!regex.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                StringBuilder sb = new StringBuilder();
                string a = "";
                // Type "0" and empty share one prefix, while "1" selects another. Any other value,
                // including null, leaves a empty, so the output then starts at the price.
                switch (pluMessageEntity.type)
                {
                    case "0":
                        a = "08005d2096";
                        break;
                    case "":
                        a = "08005d2096";
                        break;
                    case "1":
                        a = "09005d2096";
                        break;
                }
                // After the prefix comes the price in cents padded to eight digits; "5" becomes
                // 00000500.
                sb.Append(a);
                //单价
                sb.Append(formatCode((Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100)).ToString() ?? "", 8));
                sb.Append("11");//小数点
                sb.Append("05");
                sb.Append("22");
                // Only the last five barcode digits fit here, so "1234567" is sent as 34567 and
                // shorter codes get leading zeros.
                sb.Append(formatCode(pluMessageEntity.barcode, 5));
                sb.Append("0000000");
                sb.Append("0181");
                sb.Append("0000");
                sb.Append(formatCode(pluMessageEntity.indate, 4));//保质期
                sb.Append("0000");
                sb.Append(formatCode(pluMessageEntity.tare, 4));//包装
                // Everything except the prefix, price, barcode, shelf life and tare is a literal,
                // so those five are the only parts that differ between records.
                sb.Append("000000000000000000000000");
                return sb.ToString();

            }
            catch
            {
                return "";
            }
        }
        //单个plu名称命令
        public static string CommodityToPLU_sigang_name(PluMessageEntity pluMessageEntity)
        {
            try
            {
                StringBuilder sb = new StringBuilder();


                //产品名称
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                if (!regex.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // The name is returned as stored, without the nine-character cut or encoding that
                // wordCheck applies in the other builders. The barcode check only decides whether
                // anything is returned at all.
                sb.Append(pluMessageEntity.commodityName);
                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 贝龙斯-修改单个目的是拿到PLU命令组合
        /// </summary>
        /// <param name="pluMessageEntity">商品</param>
        /// <returns></returns>
        public static string CommodityToPLU_BLS(PluMessageEntity pluMessageEntity)
        {
            try
            {
                // After the PLU, most fields carry no letter marker, so each field's position
                // follows from the widths before it. Changing any width shifts every later field.
                StringBuilder sb = new StringBuilder("!0V");


                //PLU
                if (int.Parse(pluMessageEntity.plu) > 4000 || int.Parse(pluMessageEntity.plu) < 1)
                {
                    return "";
                }
                sb.Append(formatCode(pluMessageEntity.plu, 4));
                //A条码
                sb.Append("A");
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                if (!regex.Match(pluMessageEntity.barcode).Success)
                {
                    logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                    return "";
                }
                // The barcode is fitted to seven digits. Price is then rounded with Math.Round and
                // padded to six digits, so "12.5" gives 1250 and then 001250.
                sb.Append(formatCode(pluMessageEntity.barcode, 7));

                //单价
                sb.Append(formatCode((Math.Round(float.Parse(pluMessageEntity.price) * 100)).ToString() ?? "", 6));

                //类型
                sb.Append(pluMessageEntity.type);

                //产品分类和附加编码
                sb.Append("000000");
                //保质期
                sb.Append(formatCode(pluMessageEntity.indate, 3));

                sb.Append("22");//小数点
                sb.Append("22");
                sb.Append("0000000000000");

                //去皮重量
                sb.Append(formatCode(pluMessageEntity.tare, 5));
                //打印间隔
                sb.Append("00");
                //电子价签代码
                sb.Append("00");
                sb.Append("000000000000000000000000");





                //B产品名称1
                sb.Append("B");
                // The same name, cut to nine characters and encoded, fills all three name slots B,
                // C and D.
                sb.Append(wordCheck(pluMessageEntity.commodityName));


                //C产品名称2
                sb.Append("C");
                sb.Append(wordCheck(pluMessageEntity.commodityName));


                //D产品名称3
                sb.Append("D");
                sb.Append(wordCheck(pluMessageEntity.commodityName));

                //E条码生产区域码
                sb.Append("E");

                // The command ends with a bare "E" marker and no region code after it.
                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Records whose barcode fails the digit rule are removed from the caller's list in place,
        /// and the rest become batch commands starting at frame number index. The list is consumed
        /// and ends empty whenever it held a valid record. This loop has no catch, so a null
        /// barcode or entry throws straight to the caller.
        /// </summary>
        public static List<string> Commodity2PLUCommand(List<PluMessageEntity> pluMessageEntityList, int index)
        {
            List<string> PLUCommandList = new List<string>();
            if (pluMessageEntityList != null)
            {
                for (int i = 0; i < pluMessageEntityList.Count; i++)
                {
                    PluMessageEntity pluMessageEntity = pluMessageEntityList[i];

                    //A条码
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[0-9]\\d*$");
                    if (!regex.Match(pluMessageEntity.barcode).Success)
                    {
                        logger.Info("barcode非法---barcode:" + pluMessageEntity.barcode);
                        // Decrementing i makes the loop re-check the element that shifted into
                        // this slot, so two bad barcodes in a row are both removed.
                        pluMessageEntityList.Remove(pluMessageEntityList[i]);
                        i--;
                    }
                }
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
            return PLUCommandList;
        }
        /// <summary>
        /// Emits one frame per batch of up to four records and recurses on the remainder, appending
        /// each frame to PLUCommandList. For example, ten records with index 5 give frames 5, 6 and
        /// 7 holding 4, 4 and 2 records. Parse errors in price, shelf life, tare or type are not
        /// caught; they stop the run and leave earlier frames in the list.
        /// </summary>
        public static void RecursiveGetPlucommand(List<PluMessageEntity> pluMessageEntityList, int index, List<string> PLUCommandList)
        {
            List<PluMessageEntity> pluMessageEntityListCurrent = null;
            //分批读取
            if (pluMessageEntityList.Count() > 4)
            {
                // Take copies the first four into a new list before RemoveRange drops them, so the
                // batch survives the removal.
                pluMessageEntityListCurrent = pluMessageEntityList.Take(4).ToList();
                pluMessageEntityList.RemoveRange(0, 4);
            }
            else
            {
                // With four or fewer records the batch is the input list itself, so the Clear
                // below empties it and ends the recursion.
                pluMessageEntityListCurrent = pluMessageEntityList;
            }

            if (pluMessageEntityListCurrent.Count() > 0)
            {
                // The header is the fixed 03ff43ff, the frame index, a fixed 00000001, and a
                // payload size of 64 per record (256 for a full batch of four).
                StringBuilder sb = new StringBuilder("03ff43ff");
                sb.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                sb.Append("00000001");
                sb.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(pluMessageEntityListCurrent.Count() * 64), 4)));
                // This CRC covers only the header text built so far; record data is not added yet.
                sb.Append(HexUtils.Format(false, HexUtils.CRC16(sb.ToString()), 4));


                StringBuilder sbP = new StringBuilder();

                foreach (PluMessageEntity pluMessageEntity in pluMessageEntityListCurrent)
                {

                    //商品名称

                    try
                    {
                        // The name's GB2312 bytes go out as hex sized to 48 characters. If
                        // encoding fails, the error is logged and an empty 48-wide field keeps the
                        // record layout intact.
                        sbP.Append(HexUtils.Format(false, StringConvert.ByteArrayToHexString(Encoding.GetEncoding("GB2312").GetBytes(pluMessageEntity.commodityName)), 48));
                    }
                    catch (Exception ex)
                    {
                        logger.Error("RecursiveGetPlucommand err", ex);
                        sbP.Append(HexUtils.Format(false, "", 48));
                    }
                    //条码
                    sbP.Append(HexUtils.Format(true, pluMessageEntity.barcode, 12));
                    sbP.Append("0000");
                    //单价
                    sbP.Append(HexUtils.SmallPort(HexUtils.Format(true, Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100).ToString("X"), 8)));
                    //单品打折价格
                    sbP.Append("00000000");
                    sbP.Append("00000000");
                    //获取PLU
                    sbP.Append(HexUtils.Format(true, pluMessageEntity.plu, 6));
                    //A规
                    sbP.Append("00");
                    //保质期
                    if (!string.IsNullOrEmpty(pluMessageEntity.indate))
                    {
                        // Shelf life and tare are written as the hex of their integer value, e.g.
                        // 30 becomes 1E before formatting. Empty values give a zero field, but
                        // non-numeric text throws.
                        sbP.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(pluMessageEntity.indate).ToString("X"), 4)));
                    }
                    else
                    {
                        sbP.Append(HexUtils.Format(false, "0", 4));
                    }
                    //去皮重量
                    if (!string.IsNullOrEmpty(pluMessageEntity.tare))
                    {
                        sbP.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(pluMessageEntity.tare).ToString("X"), 4)));
                    }
                    else
                    {
                        sbP.Append(HexUtils.Format(false, "0", 4));
                    }
                    //类型
                    sbP.Append(HexUtils.Integer2HexString(Convert.ToInt32(string.IsNullOrEmpty(pluMessageEntity.type) ? "0" : pluMessageEntity.type)));
                    // Not counting the type field, the widths and literals of one record add up to
                    // 126 hex characters.
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("00");
                    sbP.Append("000000");
                }
                // The trailing CRC is computed over the record hex only, not the header. It is
                // appended with a 00 and does not go through Format.
                sb.Append(sbP);

                //CRC校验部分为商品部分数据
                sb.Append(HexUtils.CRC16(sbP.ToString()) + "00");
                PLUCommandList.Add(sb.ToString());


                // index is a local copy, so only the recursive call below sees the incremented
                // frame number.
                index++;
                pluMessageEntityListCurrent.Clear();
            }

            if (pluMessageEntityList.Count > 0)
            {
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
        }

        /// <summary>
        /// Keeps at most the first nine characters before encoding, so "ABCDEFGHIJK" is encoded as
        /// ABCDEFGHI.
        /// </summary>
        private static string wordCheck(string commodityName)
        {
            //超出9个字符则截断
            if (commodityName.Length > 9)
            {
                commodityName = commodityName.Substring(0, 9);
            }
            return StringConvert.getWordCode(commodityName);
        }

        /// <summary>
        /// Fits code to exactly count characters. Null becomes empty, shorter text gets leading
        /// zeros ("42", 4 → 0042), longer text keeps its rightmost characters ("123456", 4 → 3456),
        /// and equal length is unchanged.
        /// </summary>
        private static string formatCode(string code, int count)
        {
            if (code == null)
            {
                code = "";
            }

            StringBuilder sb = new StringBuilder(code);

            if (count > code.Length)
            {
                // The bound reads code.Length, which stays fixed while sb grows, so exactly count
                // minus that length zeros are inserted.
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
        /// 发送指令（字符串/16进制）
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="socket"></param>
        public static void sendMessage_btye(byte[] buf, System.Net.Sockets.Socket socket)
        {
            // Sends the bytes, then blocks on a single Receive into a 1024-byte buffer. The whole
            // buffer, including unfilled zero bytes, is decoded for the log, and any error is
            // logged and rethrown.
            try
            {
                logger.Info("send:" + Encoding.Default.GetString(buf));
                socket.Send(buf);

                //接收反馈
                byte[] messageBuff = new byte[1024];
                socket.Receive(messageBuff);
                string mess = Encoding.Default.GetString(messageBuff);
                logger.Info("rev:" + mess);
            }
            catch (Exception ex)
            {
                logger.Error("sendMessage_btye error:", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns the reply decoded with the default encoding from a single Receive of up to four
        /// bytes. A shorter reply leaves trailing zero characters in the returned string.
        /// </summary>
        public static string sendMessage_btye2(byte[] buf, System.Net.Sockets.Socket socket)
        {
            try
            {
                socket.Send(buf);

                //接收反馈
                byte[] messageBuff = new byte[4];
                socket.Receive(messageBuff);
                string mess = Encoding.Default.GetString(messageBuff);
                return mess;
            }
            catch (Exception ex)
            {
                logger.Error("sendMessage_btye error:", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Logs and sends without reading any reply from the socket.
        /// </summary>
        public static void sendMessage_btye_SDL(byte[] buf, System.Net.Sockets.Socket socket)
        {
            try
            {
                logger.Info("send:" + Encoding.Default.GetString(buf));
                socket.Send(buf);
            }
            catch (Exception ex)
            {
                logger.Error("sendMessage_btye error:", ex);
                throw ex;
            }
        }
    }
}
