/*
 * Handles "initPrintModel" by passing the request's guid to PrinterModelController.InitModel and
 * reporting its boolean result as IsSuccess.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Device;
using FendaTec.Utils;
using FendaTec.Bizlogic;
using FendaTec.Common;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "initPrintModel")]
    public class InitPrintModelService
    {
        [ServiceMethodExecuter]
        public ServiceResult InitPrintModel(dynamic obj)
        {
            // Unlike getPrintModelByGuid, no empty or missing check is made here.
            string guid = obj.guid;
            PrinterModelController printerModelController = new PrinterModelController();
            bool result = printerModelController.InitModel(guid);
            return new ServiceResult() { Data = new object(), IsSuccess = result };
        }
    }
}
