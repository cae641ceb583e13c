/*
 * Listens on a serial scale and forwards each new raw line to Listener with carriage returns and
 * line feeds removed. Init reads the port name from the cached "scale" JSON and builds a 9600-baud
 * port with 2000 ms timeouts. GetWeightLoop opens that port and subscribes the reader. CloseCom
 * uses the shared flags to wait for init, open and an active read, then closes and disposes the
 * static port.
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
	internal class ACS_AOld : ElectronicBalanceBlz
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
			logger.Info("case ACS_A");
			try
			{
				if (!_SerialPort.IsOpen)
				{
					_SerialPort.Open();
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_A open err", ex);
			}
			Opening = false;
			// The comparison uses the raw line, so a reading that differs only in its line endings
			// is still forwarded.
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
					// ReadLine blocks for up to ReadTimeout (2000 ms). A timeout closes the port
					// through CloseCom, which ends readings until GetWeightLoop runs again.
					string text = _SerialPort.ReadLine();
					if (!sBuffer.Equals(text))
					{
						logger.Info("s(SerialPort.ReadLine ) =>" + text);
						Thread.Sleep(40);
						sBuffer = text;
						Listener?.Invoke(text.Replace("\r", "").Replace("\n", ""));
					}
				}
				catch (TimeoutException ex2)
				{
					_ = ex2;
					// Must be false before CloseCom runs, because CloseCom waits on this flag.
					Listening = false;
					CloseCom();
				}
				catch (Exception ex3)
				{
					logger.Error("case ACS_A", ex3);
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
					// The old port is closed first so the same port name can be opened again on
					// the new object.
					if (_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}
					_SerialPort = new SerialPort(port, 9600);
					_SerialPort.ReadTimeout = 2000;
					_SerialPort.WriteTimeout = 2000;
					// DataReceived is raised once 22 bytes are waiting.
					_SerialPort.ReceivedBytesThreshold = 22;
					result = true;
				}
			}
			catch (Exception ex)
			{
				logger.Error("ACS_A init err", ex);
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
