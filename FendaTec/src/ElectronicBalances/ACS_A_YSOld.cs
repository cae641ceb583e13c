/*
 * Reads fixed 40-byte blocks from a serial scale and pulls a reversed seven-character number that
 * follows "=". It multiplies the number by 1000 and passes the integer string to Listener when the
 * value changes. Init builds a 9600-baud port with 5000 ms timeouts from the cached "scale" JSON,
 * and GetWeightLoop opens it and attaches the handler. Two captured strings filter repeats:
 * sBuffer checks the raw block and sscache checks the converted value. CloseCom waits on the
 * shared flags, then closes and disposes the port.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class ACS_A_YSOld : ElectronicBalanceBlz
	{
		public bool Closing;

		public bool Listening;

		public bool Initing;

		public bool Opening;

		public static SerialPort _SerialPort;

		public override void CloseCom()
		{
			if (Closing)
			{
				return;
			}
			while (Initing)
			{
				Application.DoEvents();
			}
			while (Opening)
			{
				Application.DoEvents();
			}
			Closing = true;
			if (_SerialPort != null)
			{
				while (Listening)
				{
					Application.DoEvents();
				}
				if (_SerialPort.IsOpen)
				{
					_SerialPort.Close();
					_SerialPort.Dispose();
				}
			}
			Closing = false;
		}

		private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public override void GetWeightLoop()
		{
			if (!Init())
			{
				return;
			}
			Opening = true;
			string sBuffer = "";
			string sscache = "";
			logger.Info("case ACS_A_YS");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_A_YS open err", ex);
			}
			Opening = false;
			_SerialPort.DataReceived += delegate
			{
				try
				{
					if (Closing)
					{
						return;
					}
					Listening = true;
					byte[] array = new byte[40];
					// The 100 ms pause lets the rest of a block arrive before Read. Read can still
					// return fewer than 40 bytes, which leaves zero bytes at the end of the array.
					Thread.Sleep(100);
					_SerialPort.Read(array, 0, 40);
					string @string = Encoding.Default.GetString(array);
					if (!sBuffer.Equals(@string))
					{
						sBuffer = @string;
						int num = @string.IndexOf("=");
						// The digits arrive in reverse order. For example, "000.210" after "="
						// becomes "012.000", which is 12, and multiplying by 1000 gives "12000".
						// If there is no "=", IndexOf returns -1 and the slice starts at index 0.
						string text = new string(@string.Substring(num + 1, 7).ToCharArray().Reverse().ToArray());
						text = Convert.ToInt32(Convert.ToDouble(text) * 1000.0) + "";
						if (!text.Equals(sscache))
						{
							sscache = text;
							// A fault thrown by the listener is logged here, so it does not reach
							// the outer catch.
							try
							{
								logger.Info("invoke sss =>>" + text);
								Listener?.Invoke(text);
							}
							catch (Exception ex2)
							{
								logger.Error("ACS_A_YS err", ex2);
							}
						}
					}
				}
				catch (TimeoutException ex3)
				{
					// Timeouts are ignored here, and the port stays open for the next block.
					_ = ex3;
				}
				catch (Exception ex4)
				{
					logger.Error("case ACS_A_YS", ex4);
				}
				finally
				{
					Listening = false;
				}
			};
		}

		public bool Init()
		{
			Initing = true;
			bool result = false;
			try
			{
				dynamic val = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
				string port = val.port;
				if (!string.IsNullOrEmpty(port))
				{
					if (_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}
					_SerialPort = new SerialPort(port, 9600);
					_SerialPort.ReadTimeout = 5000;
					_SerialPort.WriteTimeout = 5000;
					// The threshold matches the 40-byte block that the handler reads.
					_SerialPort.ReceivedBytesThreshold = 40;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_A_YS init err", ex);
			}
			Initing = false;
			return result;
		}

		public override void OpenCom()
		{
		}

		public override void WriteCom()
		{
		}

		public override void WriteCom(byte[] str)
		{
		}
	}
}
