/*
 * Reads weights from a serial-port scale that sends text marked by control characters and forwards
 * each changed reading to Listener. Init builds a shared static port from the cached "scale" JSON,
 * and GetWeightLoop opens it and attaches a DataReceived handler. CloseCom waits on the Initing,
 * Opening and Listening flags before closing and clearing the port. WriteCom sends raw bytes,
 * opening and closing the port around the write when it is not already open.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
	internal class Shangjie : ElectronicBalanceBlz
	{
		public bool  Closing = false;
		public bool Listening = false;
		public bool Initing = false;
		public bool Opening = false;


		public static SerialPort _SerialPort;

		private ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public Shangjie()
		{
			Brand = "Shangjie";
		}
		public override void CloseCom()
		{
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
					_SerialPort = null;
				}
			}

			Closing = false;
		}

		public override void GetWeightLoop()
		{
			if (Init())
			{
				string sBuffer = "";
				string sscache = "";
				logger.Info($"case Shangjie");
				if (_SerialPort != null && !_SerialPort.IsOpen)
					_SerialPort.Open();
				Opening = false;

				_SerialPort.DataReceived += new SerialDataReceivedEventHandler((sender, args) =>
				{
					try
					{
						if (Closing) return;
						Listening = true;

                        byte[] bb = new byte[64];
						// The 50 ms pause lets more of the message arrive before the fixed 64-byte
						// read.
						Thread.Sleep(50);
						_SerialPort.Read(bb, 0, 64);
						var ss = Encoding.Default.GetString(bb);
						sBuffer = ss;
						int index = ss.IndexOf(Convert.ToChar(1));
						// A reading is taken only when character 1 is directly followed by
						// character 2. The weight is the 7 characters that start three places
						// after character 1.
						if(ss[index + 1] == Convert.ToChar(2))
						{
							var vv = ss.Substring(ss.IndexOf(Convert.ToChar(1)) + 3,7);
							// Scales by 1000 and rounds to an integer, so "  1.234" becomes
							// "1234". A field that does not parse throws, and the error is logged
							// below.
							vv = (Convert.ToInt32(Convert.ToDouble(vv) * 1000)).ToString() ?? "";
							if (!vv.Equals(sscache))
							{
								logger.Info($"invoke ss =>>" + vv);
								sscache = vv; Listener?.Invoke(vv);
							}

						}

					}
					catch(TimeoutException)
					{
                        // Listening is cleared before CloseCom because CloseCom waits on it.
                        Listening = false;
                        CloseCom();
					}
					catch (Exception e)
					{
						logger.Error($"case Shangjie",e);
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
				if (!string.IsNullOrEmpty(port))
				{
					if(_SerialPort != null && _SerialPort.IsOpen)
					{
						_SerialPort.Close();
					}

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
				logger.Error($"Shangjie init err", e);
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
				logger.Error($"Shangjie open err", e);
			}
		}
	}
}
