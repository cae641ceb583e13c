/*
 * Checks a parallel-port printer through handles from LPTPrinterHelper. SetDevice stores the
 * instance, opens the port named in deviceInstance.port, closes it again and reports the result to
 * the listener. OpenConnect keeps the handle in ihandle so that CloseConnect can release it.
 */
using System;
using log4net;
using FendaTec.PrintServices;
using FendaTec.Models;

namespace FendaTec.Device
{
    public class LPTPrinterDevice : PrinterDevice
    {
        private Action<Object> listener;

        public Action<Object> Listener 
        {
            get { return listener; }
            set { listener = value; }
        }

        /// <summary>
        /// -1 means no open handle, the same value OpenPrinter returns on failure.
        /// </summary>
        private int ihandle = -1;
        public int Ihandle
        {
            get { return ihandle; }
            set { ihandle = value; }
        }

        public override void SetDevice(DeviceInstance deviceInstance, Action<Object> listener)
        {
            bool istate = false;
            try
            {
                this.deviceInstance = deviceInstance;

                istate = OpenConnect();
                CloseConnect();
            }
            catch (Exception ex)
            {
                istate = false;
                logger.Error("LPTPrinterDevice SetDevice err", ex);
            }
            finally
            {
                if (listener != null)
                    listener(istate);
            }
        }

        public override bool OpenConnect()
        {
            bool istate = false;
            try
            {
                // Without a device instance nothing is opened and false is returned.
                if (this.deviceInstance != null)
                {
                    int ihandle = LPTPrinterHelper.OpenPrinter(this.deviceInstance.port);
                    // Only a handle other than -1 replaces the stored one, so a failed open leaves
                    // the previous value in place.
                    if (ihandle != -1)
                    {
                        this.ihandle = ihandle;
                        istate = true;
                    }
                }
            }
            catch (Exception ex)
            {
                istate = false;
                // Exceptions from the helper are logged here and reported as false rather than
                // reaching SetDevice.
                logger.Error("LPTPrinterDevice OpenConnect err", ex);
            }

            return istate;
        }

        public override void CloseConnect()
        {
            LPTPrinterHelper.ClosePrinter(this.ihandle);
        }

    }
}
