/*
 * Checks whether a serial port can be opened, as a lazily created, lock-guarded singleton. Each
 * OpenTest overload creates a new SerialPort, opens it, logs and closes it at once, returning true
 * only when it opened. Exceptions, such as a missing or busy port, are logged and give false. The
 * overloads differ only in how the port is described: full settings, a bare name, or a device's
 * port field.
 */
using System;
using System.IO.Ports;
using FendaTec.Models;

namespace FendaTec.Device
{
    internal class ScaleUtils
    {
        private static ScaleUtils _ScaleUtils = null;
        private static Object obj = new object();

        private SerialPort mSerialPort;
        private log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ScaleUtils() { }


        public static ScaleUtils Instance
        {
            get
            {
                // The lock ensures concurrent first calls create only one instance.
                lock (obj)
                {
                    { if (_ScaleUtils == null) { _ScaleUtils = new ScaleUtils(); } return _ScaleUtils; }
                }
            }
        }

        internal bool OpenTest(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) {
            bool result = false;
            try
            {
                // mSerialPort is shared by every caller of the singleton, and each test replaces
                // it.
                mSerialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                mSerialPort.Open();
                if (mSerialPort.IsOpen)
                {
                    logger.Info("mSerialPort open");
                    result = true;
                    // Closing right away keeps the test from holding the port.
                    mSerialPort.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error("mSerialPort open err", e);
            }
            return result;
        }

        internal bool OpenTest(string portName)
        {
            bool result = false;
            try
            {
                // The name-only SerialPort constructor uses the default settings: 9600 baud, no
                // parity, 8 data bits, one stop bit.
                mSerialPort = new SerialPort(portName);
                mSerialPort.Open();
                if (mSerialPort.IsOpen)
                {
                    logger.Info("mSerialPort open");
                    result = true;
                    mSerialPort.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error("mSerialPort open err", e);
            }
            return result;
        }

        internal bool OpenTest(DeviceInstance device)
        {
            bool result = false;
            try
            {
                //通讯参数
                string portName = device.port;
                // Only device.port is used; all other settings take the defaults.
                mSerialPort = new SerialPort(portName);
                mSerialPort.Open();
                if (mSerialPort.IsOpen)
                {
                    logger.Info("mSerialPort open");
                    result = true;
                    mSerialPort.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error("mSerialPort open err", e);
            }
            return result;
        }
    }
}
