/*
 * Reads weights from a scale that sends text lines over a serial port and forwards each changed
 * reading to Listener. Init builds the shared static port from the port name in the cached "scale"
 * JSON, GetWeightLoop opens it and attaches a DataReceived handler that parses each line, and
 * CloseCom shuts the port down. The four public flags coordinate these steps: CloseCom spins on
 * Application.DoEvents while Initing, Opening or Listening is set, so a close waits for setup and
 * for any handler run in progress.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class ACS_YZH : ElectronicBalanceBlz
	{
		public bool  Closing = false;
		public bool Listening = false;
		public bool Initing = false;
		public bool Opening = false;


		/// <summary>
		/// Static, so every instance of this class shares one port; each Init call replaces it.
		/// </summary>
		public static SerialPort _SerialPort;

		private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ACS_YZH()
		{
			Brand = "ACS_YZH";
		}
		public override void CloseCom()
		{
			// If a close is already under way, a second call returns at once rather than waiting.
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
				}
			}

			Closing = false;
		}

		public override void GetWeightLoop()
		{
			if (Init())
			{
				Opening = true;
				// Last value reported; the handler captures it so that only changed readings reach
				// Listener.
				string sBuffer = "";
				logger.Info($"case ACS_YZH");
				try
				{
					if (!_SerialPort.IsOpen)
						_SerialPort.Open();
				}
				catch (Exception e)
				{
					logger.Error($"ACS_YZH open err",e);
				}
				Opening = false;

				_SerialPort.DataReceived += new SerialDataReceivedEventHandler((sender, args) =>
				{
					try
					{
						if (Closing) return;
						Listening = true;
                        string s = _SerialPort.ReadLine();
                        // Matches frames like "ST,GS,+  1.234kg\r": a stability tag, a net/gross
                        // tag, a sign, a 7-character weight field and a 2-character unit. ReadLine
                        // strips the newline but leaves the carriage return that the pattern ends
                        // on.
                        Regex r = new Regex(@"^(?<ST>(OL|ST|US)?)\,(?<NT>(NT|GS)?)\,(?<Flag>(\-|\+)?)(?<Weight>([0-9\.\s]{7})?)(?<Unit>[a-zA-Z0-9]{2}?)[\r]$");
                        Match m = r.Match(s);
                        if (m.Success)
                        {
                            string weight = m.Groups["Weight"].Value;
                            var mark = m.Groups["Flag"].Value;
                            if (!double.TryParse(weight, out double d)) return;
                            // Scales the parsed number by 1000 and puts the sign back in front, so
                            // "+" and "  1.234" become "+1234"; a field that does not parse drops
                            // the line.
                            weight = mark + (d * 1000).ToString();
                            string ss = weight;
                            if (!sBuffer.Equals(ss))
                            {
                                Listener?.Invoke(ss);
                                sBuffer = ss;
                            }
                        }
                    }
					catch(TimeoutException)
					{
                        // A read that times out shuts the port through CloseCom; Listening is
                        // cleared first because CloseCom waits on it.
                        Listening = false;
                        CloseCom();
					}
					catch (Exception e)
					{
						logger.Error($"case ACS_YZH",e);
					}
					finally
					{
						Listening = false;
					}

				});
			}
		}

		public bool Init()
		{
			Initing = true;

			bool bo = false;
			try
			{
				dynamic obj = JsonConvert.DeserializeObject(CacheManager.GetScale("scale") as string);
				string port = obj.port;
				// An empty or missing port name leaves bo false, so GetWeightLoop does nothing.
				if (!string.IsNullOrEmpty(port))
				{
					if(_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}

					// With a threshold of 18, DataReceived is held back until 18 bytes are
					// buffered.
					_SerialPort = new SerialPort(port, 9600)
					{
						ReadTimeout = 2000,//设置读取数据的超时时间
                        WriteTimeout = 2000,
						ReceivedBytesThreshold = 18
                    };
					bo = true;
				}
			}
			catch (Exception e)
			{
				logger.Error($"ACS_YZH init err", e);
			}

			Initing = false;

			return bo;
		}

		public override void OpenCom()
		{

		}

		public override void WriteCom()
		{

		}

		public override void WriteCom(byte[] bytestring)
		{
		}
	}
}
