/*
 * Wraps SerialPort so that Open, Write and Close log and trace failures instead of throwing. These
 * methods are declared with new rather than override, so they run when called through a
 * SerialPortProvider reference. A call through a plain SerialPort variable reaches the base method
 * instead.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using FendaTec.Core.Abstract;
using FendaTec.Utils;

namespace FendaTec.ElectronicBalances
{
    public class SerialPortProvider : SerialPort,ISerialPortProvider
    {
        /// <summary>
        /// Each constructor passes its arguments straight to the matching SerialPort constructor.
        /// </summary>
        public SerialPortProvider() { }

        public SerialPortProvider(string portName) : base(portName) { }

        public SerialPortProvider(string portName, int baudRate) : base(portName, baudRate) { }

        public SerialPortProvider(string portName, int baudRate, Parity parity) : base(portName, baudRate, parity) { }

        public SerialPortProvider(string portName, int baudRate, Parity parity, int dataBits) : base(portName, baudRate, parity, dataBits) { }

        public SerialPortProvider(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) : base(portName, baudRate, parity, dataBits, stopBits) { }

        public new void Open()
        {
            if (!this.IsOpen)
            {
                try
                {
                    // Opening is attempted only when the port name is among the system's current
                    // port names; otherwise Open returns silently with the port still closed.
                    if (GetPortNames().Contains(PortName))//检查要打开的串口是否存在，否则可能会导致未知错误；
                    {
                        base.Open();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("SerialPortProvider open err", ex);
                    Trace.TraceError(ex.Message);
                }//结束异常处理
            }
        }

        public new void Write(byte[] buffer, int offset, int count)
        {
            // Writes to a closed port are dropped without error.
            if (IsOpen)
            {
                try
                {
                    base.Write(buffer, offset, count);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    LogHelper.Error("SerialPortProvider open err", ex);
                }
            }
        }

        public new void Close()
        {
            try
            {
                // Close errors are logged and swallowed.
                base.Close();//关闭串口
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                LogHelper.Error("SerialPortProvider open err", ex);
            }
        }
    }
}
