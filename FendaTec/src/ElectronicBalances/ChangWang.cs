/*
 * Reads a binary weight protocol from a serial-port scale and forwards each changed reading to
 * Listener as a JSON string. Init builds a shared static port from the cached "scale" JSON.
 * GetWeightLoop opens that port, sends a connect sequence and attaches a DataReceived handler. The
 * handler reads 64 bytes, lets ResolveByte find and validate a frame, and hands the frame to
 * ResolveData to decode. NewResolve and the public DataReceived method are other routes into
 * ResolveData. CloseCom waits on the Initing, Opening and Listening flags before closing, then
 * clears the port so that later calls rebuild it.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class ChangWang : ElectronicBalanceBlz
	{
        public bool Closing = false;
        public bool Listening = false;
        public bool Initing = false;
        public bool Opening = false;

        public static SerialPort _SerialPort;

		private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ChangWang()
		{
			Brand = "ChangWang";
		}
		public override void CloseCom()
		{
            logger.Info($"ChangWang Closing");
            if (Closing) return;

			while (Initing) Application.DoEvents();

			while (Opening) Application.DoEvents();

			Closing = true;

			if (_SerialPort != null)
			{
				while (Listening) Application.DoEvents();

				if (_SerialPort.IsOpen)
				{
					_SerialPort.Close(); _SerialPort.Dispose();
					// Nulling the port lets WriteCom see that it is gone and call Init again.
					_SerialPort = null;
				}
			}

			Closing = false;
		}

		public bool Init()
		{
			Initing = true;

			bool bo = false;
			try
			{
				dynamic obj = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
				string port = obj.port;
				if (!string.IsNullOrEmpty(port))
				{
					if (_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}

					// A threshold of 64 matches the 64-byte read in the handler.
					_SerialPort = new SerialPort(port, 9600)
					{
						ReadTimeout = 5000,//设置读取数据的超时时间
                        WriteTimeout = 5000,
                        ReceivedBytesThreshold = 64
                    };
					
					bo = true;
				}
			}
			catch (Exception e)
			{
				logger.Error($"ChangWang init err", e);
			}

			Initing = false;

			return bo;
		}

        public override void GetWeightLoop()
        {
            if (Init())
            {
                Opening = true;
                string sscache = "";
                logger.Info($"ChangWang Opening");
                try
                {
                    if (!_SerialPort.IsOpen)
                        _SerialPort.Open();

                    // Fixed byte sequence that its own comment marks as connecting to the scale.
                    // If this fails, the error is logged and the handler is still attached.
                    var connect = new byte[] { 0x3C, 0x44, 0x42, 0x3E, 0x09, };
                    _SerialPort.Write(connect, 0, connect.Length);//连接秤台      
                }
                catch (Exception e)
                {
                    logger.Error($"ChangWang open err", e);
                }
                Opening = false;

                _SerialPort.DataReceived += delegate (object sender, SerialDataReceivedEventArgs args)
                {
                    // Eof events carry no weight data and are skipped.
                    if (args.EventType == SerialData.Eof)
                    {
                        return;
                    }
                    try
                    {
                        if (Closing) return;
                        Listening = true;

                        byte[] bs = new byte[64];//每次一个读出数据长度，不定长的
                        // The buffer is a fixed 64 bytes whatever arrives, so ResolveByte has to
                        // search it for the start of a frame.
                        _SerialPort.Read(bs, 0, 64);
                        string ss = ResolveByte(bs.ToList());
                        if (!string.IsNullOrEmpty(ss))
                        {
                            if (!sscache.Equals(ss))//去重
                            {
                                sscache = ss;
                                Listener?.Invoke(ss);
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A timed-out read just ends this run; the port stays open for the next
                        // event.
                        return;
                    }
                    catch (Exception e)
                    {
                        logger.Error($"ChangWang err", e);
                    }
                    finally
                    {
                        Listening = false;
                    }
                };
            }
        }


        /// <summary>
        /// Checks the frame layout: header byte 0xAB, byte 5 equal to 0x83, byte 12 equal to the
        /// low 8 bits of the sum of bytes 0 to 11, and a length field in bytes 10 and 11. Returns
        /// null when no header is found or too few bytes follow it.
        /// </summary>
        private string ResolveByte(List<byte> blist)
        {
            if (blist[0] != 0xAB)
            {
                int index = blist.FindIndex(i => i == 0xAB);
                if (index == -1)
                {
                    return null;
                }
                else
                {
                    // Drops everything before the first 0xAB so that the frame starts at index 0;
                    // the caller's list is changed in place.
                    blist.RemoveRange(0, index);
                }
            }

            if (blist.Count() > 13)
            {
                byte sum = 0;
                for (int i = 0; i < 12; i++)
                {
                    // Byte addition wraps in the default unchecked context, so the sum is taken
                    // modulo 256: bytes adding up to 300 must match 44 in byte 12.
                    sum += blist[i];
                }

                if (blist[5] == 0x83 && sum == blist[12])
                {
                    // Bytes 10 and 11 give the payload length, and the added 15 covers the 13
                    // header bytes and the 2 trailing check bytes. If their hex text is "000C", r
                    // is 12 + 15 = 27.
                    int r = int.Parse(StringUtils.ByteArrayToHexString(new byte[] { blist[10], blist[11] }), System.Globalization.NumberStyles.HexNumber) + 15;
                    if (blist.Count >= r)
                    {
                        return ResolveData(blist.Take(r).ToList());
                    }

                    return null;
                }
                else// 验证失败移除返回
                {
                    // On a failed check, shifts by one byte and searches again for the next 0xAB.
                    // Each retry shortens the list, so the recursion ends.
                    blist.RemoveRange(0, 1);
                    return ResolveByte(blist);
                }
            }

            return null;
        }



		/// <summary>
		/// Reads byte by byte until Closing is set, building frames across reads. backLen stays 0
		/// while a valid header is sought, then holds the expected frame length. Once that many
		/// bytes are collected, the frame is decoded, checked against sscache and removed. Returns
		/// the last value reported.
		/// </summary>
		private string NewResolve(string sscache)
		{
			if (_SerialPort.IsOpen)
			{
				// 定长
				var bb = new List<byte>();
				int backLen = 0;
				while (!Closing)
				{
					try
					{
						Listening = true;
						bb.Add((byte)_SerialPort.ReadByte());

						// 171 is 0xAB, the same header byte ResolveByte looks for.
						if (bb[0] != 171)
						{
							var index = bb.FindIndex(i => i == 171);
							if (index != -1)
							{
								bb.RemoveRange(0, index);
							}
						}

						if (backLen == 0)
						{
							if (bb.Count() > 13)
							{
								byte sum = 0;
								for (int i = 0; i < 12; i++)
								{
									sum += bb[i];
								}

								if (bb[5] == 0x83 && sum == bb[12])
								{
									backLen = int.Parse(StringUtils.ByteArrayToHexString(new byte[] { bb[10], bb[11] }), System.Globalization.NumberStyles.HexNumber) + 15;
								}
								else
								{
									bb.RemoveRange(0, 1);
								}
							}
						}
						else if (bb.Count == backLen)
						{
							var ss = ResolveData(bb.Take(backLen).ToList());
							if (!string.IsNullOrEmpty(ss))
							{
								if (!sscache.Equals(ss))//去重
								{
									sscache = ss;
									Listener?.Invoke(ss);
								}
							}
							// Only the decoded frame is removed, so any bytes after it begin the
							// next frame.
							bb.RemoveRange(0, backLen);
							backLen = 0;
						}
					}
					catch (Exception e)
					{
						logger.Error($"ChangWang err", e);
					}
					finally
					{
						Listening = false;
					}
				}
			}

			return sscache;
		}

        /// <summary>
        /// Treats whatever is in the receive buffer at this moment as one frame, with no header
        /// search. Returns null when reading or decoding throws.
        /// </summary>
        public string DataReceived(object sender, SerialDataReceivedEventArgs es)
        {
            try
            {
                SerialPort sp2 = (SerialPort)sender;
                byte[] dataRead2 = new byte[sp2.BytesToRead];
                sp2.Read(dataRead2, 0, sp2.BytesToRead);
                Console.WriteLine(dataRead2.ByteArrayToHexString());
                return ResolveData(dataRead2.ToList());
            }
            catch (Exception e)
            {
                logger.Error($"ChangWang err:", e);
            }
            return null;
        }


		/// <summary>
		/// Expects a whole frame sized as ResolveByte sizes it: bytes 13 to Count-3 are the payload
		/// and the last two bytes are its CRC-16. For a 27-byte frame the payload is bytes 13 to 24
		/// and the check bytes are 25 and 26. Returns null when the check fails or when byte 14 is
		/// neither 0 nor 1.
		/// </summary>
		public string ResolveData(List<byte> list)
		{
			int dis = list.Count;
			//验证设置
			bool isless = StringUtils.Crc16check(list.Skip(13).Take(dis - 15).ToArray(), new byte[] { list[dis - 2], list[dis - 1] }, true);
			if (!isless)
			{
				logger.Info("Qing err data:" + list.ToArray().ByteArrayToHexString());
				return null;
			}

			int yuan = Convert.ToInt32(list[13]);
			int canshu = Convert.ToInt32(list[14]);

			// Bit 0 of byte 13 becomes the "line" field; bit 1 flags overflow and ends decoding.
			string ling = ((yuan & 0x01) == 1) ? "1" : "0";//零位 0净足位、1零位
			if (((yuan & 0x02) >> 1) == 1)
			{
				return "overflow";
			}

			// Type 1 carries tare in bytes 17 to 20 and gross in bytes 21 to 24. Type 0 carries
			// one weight in bytes 17 to 20 and reports tare as "0". Each value is a sign byte,
			// where exactly 0x80 means negative, followed by a 3-byte number, so 0x00 0x04 0xD2
			// gives 1234.
			if (canshu == 1)
			{
				// 皮重-毛重
				string peizonghao = Convert.ToInt32(list[17]) == 0x80 ? "-" : "";
				string weight2 = int.Parse(StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
				weight2 = peizonghao + weight2;

				string maozonghao = Convert.ToInt32(list[21]) == 0x80 ? "-" : "";
				string weight1 = int.Parse(StringUtils.ByteArrayToHexString(new byte[] { list[22], list[23], list[24] }), System.Globalization.NumberStyles.HexNumber).ToString();
				weight1 = maozonghao + weight1;

				return JsonConvert.SerializeObject(new { weight = weight1, tare = weight2, type = canshu.ToString(), line = ling, brand = "ChangWang" });
			}
			else if (canshu == 0)
			{
				string maozonghao = Convert.ToInt32(list[17]) == 0x80 ? "-" : "";
				string weight1 = int.Parse(StringUtils.ByteArrayToHexString(new byte[] { list[18], list[19], list[20] }), System.Globalization.NumberStyles.HexNumber).ToString();
				weight1 = maozonghao + weight1;

				return JsonConvert.SerializeObject(new { weight = weight1, tare = "0", type = canshu.ToString(), line = ling, brand = "ChangWang" });
			}

			return null;
		}

		public override void OpenCom()
		{
		}
		public override void WriteCom()
		{
		}

		/// <summary>
		/// Sends raw bytes. If the port is closed, it opens the port, writes, and closes again
		/// through CloseCom, which also clears the port; if the port is open, it just writes. If
		/// Init cannot build a port, the null port throws inside the try and the error is logged.
		/// </summary>
		public override void WriteCom(byte[] bytestring)
		{
			if (_SerialPort == null)
			{
				Init();
			}

			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
					_SerialPort.Write(bytestring, 0, bytestring.Length);
					CloseCom();
				}
				else
				{
					_SerialPort.Write(bytestring, 0, bytestring.Length);
				}
			}
			catch (Exception e)
			{
				logger.Error($"ChangWang open err", e);
			}
		}
	}
}
