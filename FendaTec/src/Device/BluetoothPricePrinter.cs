/*
 * Sends a prebuilt byte list to a Bluetooth printer, with a private lock so only one job per
 * instance runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using System.Net.Sockets;

namespace FendaTec.Device
{
    public class BluetoothPricePrinter : BlueToothPrinterDevice,ILabelPrinterDevice
    {
        private object obj = new object();

        public void Print(object contexts)
        {
            lock (obj)
            {
                // Closing comes before the type check, so even ignored input drops the connection.
                // A sent job leaves it open until the next call.
                CloseConnect();
                if (contexts is List<byte>)
                {
                    List<byte> data = contexts as List<byte>;
                    if (OpenConnect())
                    {
                        Blueclient.Client.Send(data.ToArray(), data.Count, SocketFlags.None);
                    }
                }
            }
        }
    }
}
