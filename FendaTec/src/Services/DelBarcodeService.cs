/*
 * Deletes the barcode style named in the request's style field through the ILinkMaps service and
 * reports success.
 */
using FendaTec.Actions;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "delBarcodeStyle")]
    public class DelBarcodeService:ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult DelBarcodeStyle(dynamic obj)
        {
            string style = obj.style;
            // The style value goes to DeleteBarStyle without its own check, and the result is
            // IsSuccess true whenever that call returns.
            RootFac.Root.GetService<ILinkMaps>().DeleteBarStyle(style);
            return new ServiceResult { IsSuccess=true };
        }
    }
}
