/*
 * Base for printer connections. Each subclass stores a DeviceInstance in SetDevice, probes it and
 * reports a bool to the listener, with OpenConnect and CloseConnect managing the link.
 */
using System;
using FendaTec.Models;
using log4net;
using System.Reflection;

namespace FendaTec.Device
{
    public abstract class PrinterDevice : IPrinterDevice
    {
        /// <summary>
        /// The logger is static and initialized here, so every subclass logs under the
        /// PrinterDevice name.
        /// </summary>
        protected static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DeviceInstance deviceInstance
        {
            get;
            set;
        }

        public DeviceInstance cashbox
        {
            get;
            set;
        }

        public abstract void CloseConnect();

        public abstract bool OpenConnect();
      

        public abstract void SetDevice(DeviceInstance deviceInstance, Action<Object> listener);
    }
}
