/*
 * Checks a USB printer by finding its device path from the configured name and opening a handle
 * through UsbPrinterHelper. OpenConnect stores the handle in HDevice, CloseConnect closes it and
 * resets it to -1, and SetDevice runs both as a probe.
 */
using FendaTec.PrintServices;
using System;
using log4net;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class USBPrinterDevice : PrinterDevice
    {
        public Action<Object> Listener { get; set; }

        /// <summary>
        /// -1 marks that no handle is open.
        /// </summary>
        private IntPtr hDevice = new IntPtr(-1);
        public IntPtr HDevice
        {
            get { return hDevice; }
            set { hDevice = value; }
        }

        public override bool OpenConnect()
        {
            string devicepath = UsbPrinterHelper.FindPrinterDevicePath(this.deviceInstance.devicename);
            HDevice = UsbPrinterHelper.GetHandle(devicepath);
            if ((int)HDevice != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void CloseConnect()
        {
            UsbPrinterHelper.CloseHandle(HDevice);
            // The reset makes HDevice read as closed after the probe.
            HDevice = new IntPtr(-1);
        }

        public override void SetDevice(DeviceInstance deviceInstance, Action<Object> listener)
        {
            bool istate = false;
            try
            {
                this.deviceInstance = deviceInstance;
                this.Listener = listener;

                istate = OpenConnect();
                CloseConnect();
            }
            catch (Exception ex)
            {
                // Errors are logged and istate stays false, which the finally block then reports.
                logger.Error("USBPrinterDevice SetDevice err", ex);
            }
            finally
            {
                if (listener != null)
                    listener(istate);
            }
        }
    }
}
