/*
 * Talks to a serial scale using the port settings held on the base device object. It sends one
 * byte after opening and decodes 64-byte frames into integer strings for Listener. Init builds the
 * port from the device's port, baud rate, parity, data bits and stop bits. GetWeightLoop opens the
 * port, writes the byte 22 and subscribes the frame parser. WriteCom sends arbitrary bytes and
 * opens the port only for that write when it is closed; CloseCom waits on the shared flags but
 * closes without disposing.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class BARSIT : Core.Abstract.ElectronicBalanceBlz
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
			string sBuffer = "";
			string sscache = "";
			logger.Info("case BARSIT");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
				// This write sits in the same try as Open, so a failed open also skips the write
				// and is only logged.
				byte[] array = new byte[1] { 22 };
				_SerialPort.Write(array, 0, array.Length);
			}
			catch (Exception ex)
			{
				logger.Error("BARSIT open err", ex);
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
					byte[] readBuffer = new byte[64];
					Thread.Sleep(100);
					_SerialPort.Read(readBuffer, 0, 64);
					string @string = Encoding.ASCII.GetString(readBuffer);
					// A block identical to the previous one is skipped before any parsing.
					if (!sBuffer.Equals(@string))
					{
						sBuffer = @string;
						int frameStart = @string.IndexOf(Convert.ToChar(1));
						// A frame is accepted only if the character after the code-1 character is
						// code 2 and the one 25 places after it is code 4. For example, with code
						// 1 at index 10, indexes 11 and 35 must hold codes 2 and 4.
						if (@string[frameStart + 1] == Convert.ToChar(2) && @string[frameStart + 25] == Convert.ToChar(4))
						{
							try
							{
								// Seven characters starting 14 places after the code-1 character
								// hold the signed weight.
								string value = @string.Substring(@string.IndexOf(Convert.ToChar(1)) + 14, 7);
								// Only a value that starts with a space or a minus passes; any
								// other first character drops the frame without logging.
								if (value.StartsWith(" ") || value.StartsWith("-"))
								{
									if (!value.Equals(sscache))
									{
										sscache = value;
										logger.Info("invoke ss =>>" + value);
										if (value.StartsWith("-"))
										{
											// The sign is removed before parsing and put back on
											// the output. For example, "-01.250" becomes 1.25,
											// which times 1000 is 1250 and is sent as "-1250".
											value = value.Replace("-", "");
											logger.Info(value);
											Listener?.Invoke("-" + Convert.ToInt32(Convert.ToDouble(value) * 1000.0));
										}
										else
										{
											logger.Info(value);
											Listener?.Invoke(Convert.ToInt32(Convert.ToDouble(value) * 1000.0) + "");
										}
									}
								}
							}
							catch (Exception convertEx)
							{
								logger.Error("BARSIT err", convertEx);
							}
						}
					}
				}
				catch (TimeoutException timeoutEx)
				{
					_ = timeoutEx;
				}
				catch (Exception receiveEx)
				{
					logger.Error("case BARSIT", receiveEx);
				}
				finally
				{
					Listening = false;
				}
			};
		}

		public override void OpenCom()
		{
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
					// Parity and stop bits are parsed by enum name, so the device values must
					// match those names or Init logs the error and returns false.
					_SerialPort = new SerialPort(port, Convert.ToInt32(device.baudrate), (Parity)Enum.Parse(typeof(Parity), device.parity), Convert.ToInt32(device.databits), (StopBits)Enum.Parse(typeof(StopBits), device.stopbite));
					_SerialPort.ReadTimeout = 5000;
					_SerialPort.WriteTimeout = 5000;
					_SerialPort.ReceivedBytesThreshold = 64;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("BARSIT init err", ex);
			}
			Initing = false;
			return result;
		}

		public override void WriteCom()
		{
		}

		public override void WriteCom(byte[] str)
		{
			if (_SerialPort == null)
			{
				Init();
			}
			// Init leaves the port null when the device has no port name, and the write is then
			// skipped.
			if (_SerialPort == null)
			{
				return;
			}
			if (_SerialPort.IsOpen)
			{
				_SerialPort.Write(str, 0, str.Length);
				return;
			}
			// When the port was closed, it is opened for this write and closed again through
			// CloseCom afterwards.
			_SerialPort.Open();
			_SerialPort.Write(str, 0, str.Length);
			CloseCom();
		}
	}
}
