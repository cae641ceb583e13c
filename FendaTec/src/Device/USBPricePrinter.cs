/*
 * Sends a prebuilt byte list to a USB printer. It opens the device per job and always closes it
 * afterwards. Any other input type is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.PrintServices;

namespace FendaTec.Device
{
    public class USBPricePrinter: USBPrinterDevice, ILabelPrinterDevice
    {
        public void Print(object contexts)
        {
            if (contexts is List<byte>)
            {
                List<byte> data = contexts as List<byte>;

                if (OpenConnect())
                {
                    UsbPrinterHelper.Write2USB(HDevice, data.ToArray());
                }
                CloseConnect();
            }
        }
    }
}
