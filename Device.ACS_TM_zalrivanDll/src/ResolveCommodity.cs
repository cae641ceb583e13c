/*
 * Turns commodity records into hex-text packets for the scale. Each record becomes a 64-byte block
 * holding the GB2312 name, barcode, price in hundredths, PLU, shelf life and tare with reversed
 * byte order, type, and zero filler. Up to four blocks go behind a header holding a fixed prefix,
 * a packet index counting up from the given start, a fixed field and the payload length. A
 * one-byte XOR of the payload and a zero byte close the packet. String2Byte turns finished packet
 * text into bytes for sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Device.ACS_TM_zalrivanDll
{
    /// <summary>
    /// 商品信息与下发指令转换
    /// </summary>
    class ResolveCommodity
    {
        /// <summary>
        /// Works in two passes: each record is encoded on its own, then the blocks are joined into
        /// packets. Records that throw while being encoded are collected in fail. failac receives
        /// that list once at the end, even when it is empty or list is null.
        /// </summary>
        public List<string> Commodity2PLUCommand(List<CommodityEntity> list, int index, Action<object> failac)
        {
            List<string> PLUCommandList = new List<string>();
            List<object> fail = new List<object>();
            if (list != null)
            {
                List<string> commodities = new List<string>();
                list.ForEach(pluMessageEntity =>
                {
                    try
                    {
                        var commodity = new StringBuilder();

                        // The name's GB2312 bytes, as hex, are left-aligned and zero-padded to 48
                        // digits (24 bytes). A longer name keeps only its last 48 digits. A null
                        // name throws, which sends the record to fail.
                        commodity.Append(HexUtils.Format(false, HexUtils.ByteArrayToHexString(Encoding.GetEncoding("GB2312").GetBytes(pluMessageEntity.commodityName)), 48));
                        // In this overload the barcode is not checked for digits; it is
                        // right-aligned in 12 characters.
                        commodity.Append(HexUtils.Format(true, pluMessageEntity.barcode, 12));
                        commodity.Append("0000");
                        // The price is converted to hundredths, rounded to the nearest whole
                        // number, and written as four bytes in reversed order: "3.00" gives 300,
                        // then "12C", then "0000012C", then "2C010000". A non-numeric price throws
                        // and the record fails.
                        commodity.Append(HexUtils.SmallPort(HexUtils.Format(true, Convert.ToInt32(float.Parse(pluMessageEntity.price) * 100).ToString("X"), 8)));
                        commodity.Append("00000000");
                        commodity.Append("00000000");
                        commodity.Append(HexUtils.Format(true, pluMessageEntity.plu, 6));
                        commodity.Append("00");

                        // For indate "24": the hex is "18", padded on the right to "1800", then
                        // reversed to "0018". An empty value gives "0000". Tare below follows the
                        // same steps.
                        if (!string.IsNullOrEmpty(pluMessageEntity.indate))
                        {
                            commodity.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(pluMessageEntity.indate).ToString("X"), 4)));
                        }
                        else
                        {
                            commodity.Append(HexUtils.Format(false, "0", 4));
                        }

                        if (!string.IsNullOrEmpty(pluMessageEntity.tare))
                        {
                            commodity.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(pluMessageEntity.tare).ToString("X"), 4)));
                        }
                        else
                        {
                            commodity.Append(HexUtils.Format(false, "0", 4));
                        }

                        // Type is written as hex with an even number of digits, which is one byte
                        // for 0 to 255. A null type converts to 0 and gives "00".
                        commodity.Append(HexUtils.Integer2HexString(Convert.ToInt32(pluMessageEntity.type)));
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        commodity.Append("00");
                        // The field widths add up to 128 hex digits, which is 64 bytes when type
                        // fits one byte. That size is what the header's count * 64 assumes.
                        commodity.Append("000000");
                        commodities.Add(commodity.ToString());
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.TraceError("Commodity2PLUCommand err", e);
                        fail.Add(pluMessageEntity);
                        // This return leaves only the lambda, so later records are still encoded.
                        return;
                    }
                });
                int count = 0;
                StringBuilder order = new StringBuilder();
                commodities.ForEach(i =>
                {
                    order.Append(i);
                    count++;
                    // Every fourth block closes a packet, and the counter and buffer reset so the
                    // next block starts a new one.
                    if (count == 4)
                    {
                        var sb = new StringBuilder("03ff43ff");
                        // The index is hex, left-aligned in 8 digits: index 1 gives "01000000".
                        sb.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                        sb.Append("00000001");
                        // Payload length in bytes: 4 blocks give 256, then "0100", reversed to
                        // "0001". 3 blocks give 192, then "00C0", reversed to "C000".
                        sb.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(count * 64), 4)));
                        sb.Append(order);
                        // The XOR covers only the joined blocks, not the header.
                        sb.Append(HexUtils.CRC16(order.ToString()) + "00");
                        PLUCommandList.Add(sb.ToString());
                        index++;
                        order = new StringBuilder();
                        count = 0;
                    }
                });
                // Leftover blocks (one to three) form a shorter final packet. Nine records
                // starting at index 1 give packets of 4, 4 and 1 records with indexes 1, 2 and 3.
                if (count > 0)
                {
                    var sbcopy = new StringBuilder("03ff43ff");
                    sbcopy.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                    sbcopy.Append("00000001");
                    sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(count * 64), 4)));
                    sbcopy.Append(order);
                    sbcopy.Append(HexUtils.CRC16(order.ToString()) + "00");
                    PLUCommandList.Add(sbcopy.ToString());
                }
            }
            failac?.Invoke(fail);
            return PLUCommandList;
        }


        internal static byte[] String2Byte(string str)
        {
            // Each two-character pair is parsed as hex, in either case. An odd-length string makes
            // the last Substring throw.
            byte[] array = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
            {
                array[i / 2] = Convert.ToByte(str.Substring(i, 2), 16);
            }
            return array;
        }

        /// <summary>
        /// 商品实体转换为下发指令
        /// </summary>
        /// <param name="pluMessageEntityList"></param>
        /// <param name="index">指令顺序</param>
        /// <param name="listener"></param>
        /// <returns></returns>
        public List<string> Commodity2PLUCommand(List<CommodityEntity> pluMessageEntityList, int index, Action<CommodityEntity> listener)
        {
            List<string> list = new List<string>();
            if (pluMessageEntityList != null)
            {
                for (int i = 0; i < pluMessageEntityList.Count; i++)
                {
                    var obj = pluMessageEntityList[i];
                    Regex reg = new Regex("^[0-9]\\d*$");
                    // Records whose barcode is not made only of digits go to listener and are
                    // removed from the caller's own list. i-- re-checks the element that shifted
                    // into that slot. A null barcode makes Match throw.
                    if (!reg.Match(obj.barcode).Success)
                    {

                        listener?.Invoke(pluMessageEntityList[i]);
                        pluMessageEntityList.Remove(pluMessageEntityList[i]);
                        i--;
                    }
                }
                // Apart from the name, an encoding error here is not caught and reaches the
                // caller, leaving the list partly consumed.
                RecursiveGetPlucommand(pluMessageEntityList, index, list);
            }
            return list;
        }

        /// <summary>
        /// 解决方案：递归处理
        /// </summary>
        /// <param name="pluMessageEntityList"></param>
        /// <param name="index"></param>
        /// <param name="PLUCommandList"></param>
        private void RecursiveGetPlucommand(List<CommodityEntity> pluMessageEntityList, int index, List<string> PLUCommandList)
        {
            List<CommodityEntity> singleList = null;
            // With more than four records, the first four are copied and removed from the shared
            // list. Otherwise the remaining list itself is used, so the Clear below empties it and
            // the recursion ends.
            if (pluMessageEntityList.Count() > 4)
            {
                //第一次循环获取到4个对象
                singleList = pluMessageEntityList.Take(4).ToList();
                //移除已取出的对象
                pluMessageEntityList.RemoveRange(0, 4);
            }
            else
            {
                singleList = pluMessageEntityList;
            }

            if (singleList.Count() > 0)
            {
                var sb = new StringBuilder("03ff43ff");
                sb.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                sb.Append("00000001");
                sb.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(singleList.Count() * 64), 4)));
                // Unlike the first overload, the header carries its own checksum: the XOR of the
                // header built so far, written in 4 digits padded with zeros on the right.
                sb.Append(HexUtils.Format(false, HexUtils.CRC16(sb.ToString()), 4));

                var sbcopy = new StringBuilder();

                //一次循环中再循环4个对象
                foreach (var plu in singleList)
                {
                    try
                    {
                        sbcopy.Append(HexUtils.Format(false, HexUtils.ByteArrayToHexString(Encoding.GetEncoding("GB2312").GetBytes(plu.commodityName)), 48));
                    }
                    catch (Exception)
                    {
                        // A name that fails to encode becomes 48 zeros instead of failing the
                        // record.
                        sbcopy.Append(HexUtils.Format(false, "", 48));
                    }
                    sbcopy.Append(HexUtils.Format(true, plu.barcode, 12));
                    sbcopy.Append("0000");
                    sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(true, Convert.ToInt32(float.Parse(plu.price) * 100).ToString("X"), 8)));
                    sbcopy.Append("00000000");
                    sbcopy.Append("00000000");
                    sbcopy.Append(HexUtils.Format(true, plu.plu, 6));
                    sbcopy.Append("00");

                    if (!string.IsNullOrEmpty(plu.indate))
                    {
                        sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(plu.indate).ToString("X"), 4)));
                    }
                    else
                    {
                        sbcopy.Append(HexUtils.Format(false, "0", 4));
                    }

                    if (!string.IsNullOrEmpty(plu.tare))
                    {
                        sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(plu.tare).ToString("X"), 4)));
                    }
                    else
                    {
                        sbcopy.Append(HexUtils.Format(false, "0", 4));
                    }

                    sbcopy.Append(HexUtils.Integer2HexString(Convert.ToInt32(plu.type)));
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("000000");
                }
                sb.Append(sbcopy);
                sb.Append(HexUtils.CRC16(sbcopy.ToString()) + "00");
                PLUCommandList.Add(sb.ToString());
                // The incremented index is passed to the next call, so packets are numbered in
                // order.
                index++;
                // This clears either the four-element copy or, for the last group, the caller's
                // list itself.
                singleList.Clear();
            }

            if (pluMessageEntityList.Count > 0)
            {
                // Each call handles four records, so the recursion goes one level deeper for every
                // four records.
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
        }

        /// <summary>
        /// 商品实体转换为下发指令
        /// </summary>
        /// <param name="pluMessageEntityList"></param>
        /// <param name="index">指令顺序</param>
        /// <param name="listener"></param>
        /// <returns></returns>
        public List<string> Commodity2PLUCommand(List<XElement> pluMessageEntityList, int index, Action<XElement> listener)
        {
            List<string> list = new List<string>();
            if (pluMessageEntityList != null)
            {
                for (int i = 0; i < pluMessageEntityList.Count; i++)
                {
                    var obj = pluMessageEntityList[i];
                    Regex reg = new Regex("^[0-9]\\d*$");
                    // Each element needs child elements named barcode, price, plu, indate, tare
                    // and type; a missing one makes .Value throw. Otherwise this follows the
                    // CommodityEntity overload above.
                    if (!reg.Match(obj.Element("barcode").Value).Success)
                    {

                        listener?.Invoke(pluMessageEntityList[i]);
                        pluMessageEntityList.Remove(pluMessageEntityList[i]);
                        i--;
                    }
                }
                RecursiveGetPlucommand(pluMessageEntityList, index, list);
            }
            return list;
        }

        /// <summary>
        /// 解决方案：递归处理
        /// </summary>
        /// <param name="pluMessageEntityList"></param>
        /// <param name="index"></param>
        /// <param name="PLUCommandList"></param>
        private void RecursiveGetPlucommand(List<XElement> pluMessageEntityList, int index, List<string> PLUCommandList)
        {
            List<XElement> singleList = null;
            if (pluMessageEntityList.Count() > 4)
            {
                //第一次循环获取到4个对象
                singleList = pluMessageEntityList.Take(4).ToList();
                //移除已取出的对象
                pluMessageEntityList.RemoveRange(0, 4);
            }
            else
            {
                singleList = pluMessageEntityList;
            }

            if (singleList.Count() > 0)
            {
                var sb = new StringBuilder("03ff43ff");
                sb.Append(HexUtils.Format(false, HexUtils.Integer2HexString(index), 8));
                sb.Append("00000001");
                sb.Append(HexUtils.SmallPort(HexUtils.Format(true, HexUtils.Integer2HexString(singleList.Count() * 64), 4)));
                sb.Append(HexUtils.Format(false, HexUtils.CRC16(sb.ToString()), 4));

                var sbcopy = new StringBuilder();

                //一次循环中再循环4个对象
                foreach (var plu in singleList)
                {
                    try
                    {
                        sbcopy.Append(HexUtils.Format(false, HexUtils.ByteArrayToHexString(Encoding.GetEncoding("GB2312").GetBytes(plu.Element("commodityName").Value)), 48));
                    }
                    catch (Exception)
                    {
                        // A missing commodityName child throws inside the try and, like an
                        // encoding failure, yields 48 zeros.
                        sbcopy.Append(HexUtils.Format(false, "", 48));
                    }
                    sbcopy.Append(HexUtils.Format(true, plu.Element("barcode").Value, 12));
                    sbcopy.Append("0000");
                    sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(true, Convert.ToInt32(float.Parse(plu.Element("price").Value) * 100).ToString("X"), 8)));
                    sbcopy.Append("00000000");
                    sbcopy.Append("00000000");
                    sbcopy.Append(HexUtils.Format(true, plu.Element("plu").Value, 6));
                    sbcopy.Append("00");

                    // An indate element with empty text gives "0000"; the same holds for tare
                    // below.
                    if (!string.IsNullOrEmpty(plu.Element("indate").Value))
                    {
                        sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(plu.Element("indate").Value).ToString("X"), 4)));
                    }
                    else
                    {
                        sbcopy.Append(HexUtils.Format(false, "0", 4));
                    }

                    if (!string.IsNullOrEmpty(plu.Element("tare").Value))
                    {
                        sbcopy.Append(HexUtils.SmallPort(HexUtils.Format(false, Convert.ToInt32(plu.Element("tare").Value).ToString("X"), 4)));
                    }
                    else
                    {
                        sbcopy.Append(HexUtils.Format(false, "0", 4));
                    }

                    sbcopy.Append(HexUtils.Integer2HexString(Convert.ToInt32(plu.Element("type").Value)));
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("00");
                    sbcopy.Append("000000");
                }
                sb.Append(sbcopy);
                sb.Append(HexUtils.CRC16(sbcopy.ToString()) + "00");
                PLUCommandList.Add(sb.ToString());
                index++;
                singleList.Clear();
            }

            if (pluMessageEntityList.Count > 0)
            {
                RecursiveGetPlucommand(pluMessageEntityList, index, PLUCommandList);
            }
        }
    }
}
