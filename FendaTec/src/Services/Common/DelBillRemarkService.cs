/*
 * Deletes the bill remark whose guid comes from the request through the ILinkMaps service, then
 * triggers ConfigInfoService.UploadRemarksConfig. No exception is caught, so a failed delete or
 * upload propagates to the caller instead of returning success.
 */
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Common
{
    [Actions.ServiceMapper(Mapper = "delBillRemark")]
    class DelBillRemarkService : ServiceSupplyLogic
    {
        [Actions.ServiceMethodExecuter]
        public ServiceResult DelBillRemark(dynamic obj)
        {
            string guid = obj.guid;
            var dao = RootFac.Root.GetService<ILinkMaps>();
            // The delete runs before the upload call, so the upload happens after the remark is
            // gone.
            dao.DeleteRemark(guid);
            new ConfigInfoService().UploadRemarksConfig();
            return new ServiceResult()
            {
                IsSuccess = true,
            };

        }
    }
}
