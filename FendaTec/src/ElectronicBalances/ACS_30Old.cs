/*
 * Reads weights from a scale on a serial port and passes each changed reading to Listener as a
 * whole-number string. GetWeightLoop calls Init to build the port from the cached "scale" JSON,
 * opens the port and attaches a DataReceived handler that parses each line. The static port and
 * the Initing, Opening, Listening and Closing flags are shared with CloseCom. CloseCom waits for
 * init, open and any running handler before it closes the port.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class ACS_30Old : ElectronicBalanceBlz
	{
		public bool Closing;

		public bool Listening;

		public bool Initing;

		public bool Opening;

		public static SerialPort _SerialPort;

		public override void CloseCom()
		{
			// A second call made while a close is under way returns at once.
			if (Closing)
			{
				return;
			}
			while (Initing)
			{
				// DoEvents keeps window messages flowing while this thread spins waiting for Init
				// to finish.
				Application.DoEvents();
			}
			while (Opening)
			{
				Application.DoEvents();
			}
			// Set before closing, so a handler that fires now returns at once and does not read a
			// closing port.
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
			logger.Info("case ACS_30");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_30 open err", ex);
			}
			Opening = false;
			// Each call subscribes a handler to the port Init just created. The captured sBuffer
			// drops repeated identical readings.
			_SerialPort.DataReceived += delegate
			{
				try
				{
					if (Closing)
					{
						return;
					}
					Listening = true;
					Thread.Sleep(40);
					string text = _SerialPort.ReadLine();
					// Characters 2 to 8 of the line hold the number. For example, "0012.50" gives
					// 12.5, which Convert.ToInt32 rounds to even, giving "12".
					text = Convert.ToInt32(Convert.ToDouble(text.Substring(2, 7))) + "";
					if (!sBuffer.Equals(text))
					{
						Thread.Sleep(100);
						sBuffer = text;
						Listener?.Invoke(text);
					}
				}
				catch (TimeoutException ex2)
				{
					_ = ex2;
					// Cleared before CloseCom because CloseCom spins until Listening is false, so
					// it would never return from inside this handler.
					Listening = false;
					CloseCom();
				}
				catch (Exception ex3)
				{
					logger.Error("case ACS_30", ex3);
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
				dynamic val = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
				string port = val.port;
				if (!string.IsNullOrEmpty(port))
				{
					if (_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}
					_SerialPort = new SerialPort(port, 9600);
					_SerialPort.ReadTimeout = 2000;
					_SerialPort.WriteTimeout = 2000;
					// DataReceived fires only after 32 bytes are buffered.
					_SerialPort.ReceivedBytesThreshold = 32;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_30 init err", ex);
			}
			Initing = false;
			return result;
		}

		public override void WriteCom()
		{
		}

		public override void WriteCom(byte[] str)
		{
		}
	}
}
