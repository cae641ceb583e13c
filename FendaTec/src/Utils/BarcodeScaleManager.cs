/*
 * Holds a single process-wide, lazily created list of DeviceInstance objects, reached through
 * Instance. The list is handed out and can be replaced directly, with no locking of its own.
 */
using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Utils
{
    class BarcodeScaleManager
    {
        private static BarcodeScaleManager barcodeScaleManager;

        private List<DeviceInstance> barcodeScaleList;

        private  BarcodeScaleManager()
        {
            this.BarcodeScaleList = new List<DeviceInstance>();
        }

        public static BarcodeScaleManager Instance
        {
            get
            {
                if (barcodeScaleManager == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from each creating an instance.
                    lock (typeof(BarcodeScaleManager))
                    {
                        if (barcodeScaleManager == null)
                        {
                            barcodeScaleManager = new BarcodeScaleManager();
                        }
                    }
                }
                return barcodeScaleManager;
            }
        }

        public List<DeviceInstance> BarcodeScaleList { get => barcodeScaleList; set => barcodeScaleList = value; }

    }
}
