/*
 * Handles the saveBarCodeDevice service call by passing its dynamic argument unchanged to
 * AddOrEditDeviceService.AddOrEditDevice and returning that result.
 */
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "saveBarCodeDevice")]
    public class AddOrEditBarcodeScaleService
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditBarcodeScale(dynamic obj)
        {
            return new AddOrEditDeviceService().AddOrEditDevice(obj);
        }
    }
}
