/*
 * Configures a serial-port printer from the string fields of a DeviceInstance and checks that the
 * port opens. SetDevice builds m_SerialPort, opens and closes it as a probe and reports the
 * result. The constructed port stays in the field, closed, for later OpenConnect calls.
 */
using System;
using FendaTec.PrintServices;
using log4net;
using System.IO.Ports;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class SerialPortPrinterDevice : PrinterDevice
    {
        public SerialPort m_SerialPort;

        public Action<Object> Listener;

        public override void CloseConnect()
        {
            if (m_SerialPort != null)
            {
                m_SerialPort.Close();
            }
        }

        public override bool OpenConnect()
        {
             
            // Before SetDevice has built a port there is nothing to open, so the method returns
            // false.
            if (m_SerialPort != null)
            {
                try
                {
                    m_SerialPort.Open();

                    return true;
                }
                catch (Exception)
                {                 
                    return false;
                }
            }
            else
            {
                 
                return false;
            }
        }

        public override void SetDevice(DeviceInstance deviceInstance, Action<Object> listener)
        {
            try
            {
                this.deviceInstance = deviceInstance;
                this.Listener = listener;

                // Parity and stop bits are parsed from names such as "None" or "One"; bad numbers
                // or names throw and go to the catch below.
                m_SerialPort = new SerialPort(deviceInstance.port, int.Parse(deviceInstance.baudrate),
                    (Parity)Enum.Parse(typeof(Parity), deviceInstance.parity), int.Parse(deviceInstance.databits), 
                    (StopBits)Enum.Parse(typeof(StopBits), deviceInstance.stopbite));

                bool istate = OpenConnect();
                CloseConnect();

                if (listener != null)
                    listener(istate);
            }
            catch (Exception)
            {
                // Failures here are not logged; the listener receives false.
                CloseConnect();

                if (listener != null)
                    listener(false);
            }
        }
    }
}
