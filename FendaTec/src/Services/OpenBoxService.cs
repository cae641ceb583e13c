/*
 * Handles "openBox": it finds the first configured device of type "6" marked open, fetches its
 * live instance and opens it as a cash box. Success is reported even when no such device exists.
 */
using System;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Core.InterFaces;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Models;
using FendaTec.Device;
using FendaTec.Device.Controller;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "openBox")]
    class OpenBoxService:ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult OpenBox(Object obj)
        {
           DeviceInstance device = RootFac.Root.GetService<ILinkMaps>().GetDeviceList().Find((i => {
                return i.devicetype == "6"&&i.isopen =="1";
            }));
            if (device!=null)
            {
                // The device also needs a live instance registered under its guid; configuration
                // alone is not enough.
                var cashBox = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(device.guid);
                if (cashBox!=null)
                {
                    (cashBox as CashBoxController).OpenBox();
                }


            }
               return new ServiceResult() {  Data = new object(), IsSuccess = true };  
           


        }
    }

 
}
