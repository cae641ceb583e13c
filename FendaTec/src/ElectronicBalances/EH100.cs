/*
 * Decodes 64-byte blocks from a serial scale into weights multiplied by 1000 and passes each
 * changed value to Listener. Init takes the port, baud rate, parity, data bits and stop bits from
 * the base device object. GetWeightLoop opens the port and subscribes the parser. Only the
 * converted value is compared with the last one sent, so a repeated raw block is still parsed but
 * produces no call. WriteCom opens the port when needed, writes, then closes it; CloseCom waits on
 * the shared flags before closing without disposing.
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
	internal class EH100 : ElectronicBalanceBlz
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
			string sscache = "";
			logger.Info("case EH100");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
			}
			catch (Exception ex)
			{
				logger.Error("EH100 open err", ex);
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
					// The 150 ms wait lets the block fill before the 64-byte Read; any bytes not
					// received stay zero.
					Thread.Sleep(150);
					_SerialPort.Read(array, 0, 64);
					string @string = Encoding.Default.GetString(array);
					// A block is used only when a code-2 character directly follows the first
					// code-1 character.
					if (@string[@string.IndexOf(Convert.ToChar(1)) + 1] == Convert.ToChar(2))
					{
						try
						{
							// The weight is the seven characters starting three places after the
							// code-1 character.
							string text = @string.Substring(@string.IndexOf(Convert.ToChar(1)) + 3, 7);
							// The text is parsed with the invariant culture, so the decimal
							// separator must be ".". The product is not rounded: "012.500" gives
							// 12500 and is sent as "12500", while values finer than a thousandth
							// keep a decimal part.
							text = Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture) * 1000.0 + "";
							if (!text.Equals(sscache))
							{
								logger.Info("invoke ss =>>" + text);
								sscache = text;
								Listener?.Invoke(text);
							}
						}
						catch (Exception ex2)
						{
							logger.Error("EH100 err", ex2);
						}
					}
				}
				catch (TimeoutException ex3)
				{
					// A read timeout is ignored, and the port remains open.
					_ = ex3;
				}
				catch (Exception ex4)
				{
					logger.Error("case EH100", ex4);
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
				string port = device.port;
				if (!string.IsNullOrEmpty(port))
				{
					if (_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}
					_SerialPort = new SerialPort(port, Convert.ToInt32(device.baudrate), (Parity)Enum.Parse(typeof(Parity), device.parity), Convert.ToInt32(device.databits), (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));
					_SerialPort.ReadTimeout = 5000;
					_SerialPort.WriteTimeout = 5000;
					_SerialPort.ReceivedBytesThreshold = 64;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("EH100 init err", ex);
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
			if (_SerialPort == null)
			{
				// The port is created on demand. If Init fails, the next check returns without
				// writing.
				Init();
			}
			if (_SerialPort == null)
			{
				return;
			}
			if (_SerialPort.IsOpen)
			{
				_SerialPort.Write(str, 0, str.Length);
				return;
			}
			_SerialPort.Open();
			_SerialPort.Write(str, 0, str.Length);
			CloseCom();
		}
	}
}
