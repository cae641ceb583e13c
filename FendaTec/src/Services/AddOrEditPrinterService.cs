/*
 * Adds or edits a printer by delegating to AddOrEditDeviceService. When that reports success, it
 * notifies the front end, uploads the device config and clears the runtime device cache, and it
 * returns the device service's result unchanged.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Common;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "addOrEditPrinter")]
    public class AddOrEditPrinterService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult AddOrEditPrinter(dynamic obj)
        {
            // AddOrEditDevice already uploads the device config on every path that stores the
            // device, so the upload below repeats it after the notification.
            var resulta = new AddOrEditDeviceService().AddOrEditDevice(obj as object);
            
           
            // IsSuccess is also true for an edit whose connection failed, so these follow-up steps
            // run in that case too.
            if (resulta.IsSuccess)
            {
                Call<PushFrontMessageService>(new {type = "modifyprintpreset", text = "添加或编辑打印机成功"});
                new ConfigInfoService().UploadDeviceConfig();
                // The cached device data is cleared last, after both the notification and the
                // upload.
                RuntimeContext.Instance.Cacher.ClearDevicesAllCache();}
           
            return resulta;
        }
    }
}
