/*
 * Prints to a USB printer. It finds the device path from DeviceInfo.devicename, opens a handle for
 * each job, writes the bytes and closes the handle again.
 */
using System;
using FendaTec.PrintServices;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public class USBPrinterProvider : PrinterProvider
    {
        public IntPtr HDevice
        {
            get { return hDevice; }
            set { hDevice = value; }
        }

        public override bool Print(byte[] content)
        {
            bool ret = false;
            try
            {
                if (OpenDevice())
                {
                    UsbHelper.Write2USB(HDevice, content);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("USBPrint err", ex);
            }
            finally
            {
                // Also runs after the return true above, so the handle is closed after every job.
                CloseDevice();
            }
            return ret;
        }

        public override bool OpenDevice()
        {
            string device = UsbHelper.FindPrinterDevicePath(DeviceInfo.devicename);
            HDevice = UsbHelper.GetHandle(device);
            // A handle of -1 means the open failed.
            if ((int)HDevice != -1)
                return true;
            return false;
        }

        public override void CloseDevice()
        {
            UsbHelper.CloseHandle(HDevice);
            // Reset to -1 so the property never keeps a closed handle.
            HDevice = new IntPtr(-1);
        }

        private IntPtr hDevice = new IntPtr(-1);
    }
}
