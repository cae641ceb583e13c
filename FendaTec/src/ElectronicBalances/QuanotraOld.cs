/*
 * Reads 64-byte blocks from a serial scale at 9600 baud and takes the seven characters that start
 * three places after the first code-1 character. It passes the weight times 1000 as an integer
 * string to Listener whenever that value changes. Init reads the port name from the cached "scale"
 * JSON, and GetWeightLoop opens the port and attaches the handler. Repeats are filtered through
 * sscache, which holds the last converted value. CloseCom waits for init, open and any running
 * read through the shared flags, then closes and disposes the static port.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class QuanotraOld : ElectronicBalanceBlz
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
			// Set before closing, so a handler that fires meanwhile returns without reading.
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
			logger.Info("case Quanotra");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
			}
			catch (Exception ex)
			{
				logger.Error("Quanotra open err", ex);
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
					byte[] array = new byte[64];
					// Waiting 150 ms before reading lets more of a block arrive. Bytes that never
					// arrive stay zero in the array.
					Thread.Sleep(150);
					_SerialPort.Read(array, 0, 64);
					string @string = Encoding.Default.GetString(array);
					sBuffer = @string;
					int num = @string.IndexOf(Convert.ToChar(1));
					// A block qualifies only when code 2 directly follows code 1; other blocks are
					// skipped without logging.
					if (@string[num + 1] == Convert.ToChar(2))
					{
						try
						{
							string text = @string.Substring(@string.IndexOf(Convert.ToChar(1)) + 3, 7);
							// For example, "001.234" gives 1.234, which scales to 1234, and
							// Convert.ToInt32 rounds any fractional remainder. The parse here uses
							// the current culture.
							text = Convert.ToInt32(Convert.ToDouble(text) * 1000.0) + "";
							if (!text.Equals(sscache))
							{
								logger.Info("invoke ss =>>" + text);
								sscache = text;
								Listener?.Invoke(text);
							}
						}
						catch (Exception ex2)
						{
							logger.Error("Quanotra err", ex2);
						}
					}
				}
				catch (TimeoutException ex3)
				{
					// Timeouts are swallowed, and the port is left open.
					_ = ex3;
				}
				catch (Exception ex4)
				{
					logger.Error("case Quanotra", ex4);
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
				// Expects JSON with a "port" member. A missing or empty port makes Init return
				// false, and GetWeightLoop then returns without opening the port.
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
					_SerialPort.ReceivedBytesThreshold = 64;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Quanotra init err", ex);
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
