/*
 * Device factory overriding both SyncCommoditytoBarcodeScale overloads: one takes a raw string,
 * the other takes a BarcodeScaleVM and returns a bool.
 */
namespace FendaTec.Core.DeviceComm
{
    using System;
    using FendaTec.Models;

    class ACS_TM_dahua : IDeviceFactory
    {
        public override void SyncCommoditytoBarcodeScale(string ss)
        {
            throw new NotImplementedException();
        }
        public override bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss)
        {
            throw new NotImplementedException();
        }
    }
}
