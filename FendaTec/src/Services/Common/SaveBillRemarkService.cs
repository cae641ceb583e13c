/*
 * Converts the request into a BillRemarkEntity, saves it through ILinkMaps, then uploads the
 * remarks config. An empty error string from the save means success. Any other text is returned as
 * the error message.
 */
using System;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 保存整单备注
    /// </summary>
    [FendaTec.Actions.ServiceMapper(Mapper = "saveBillRemark")]
    class SaveBillRemarkService : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public FendaTec.Entity.ServiceResult SaveBillRemark(dynamic obj)
        {
            try
            {
                BillRemarkEntity billRemarkEntity = obj.ToObject<BillRemarkEntity>();

                var linkMaps = RootFac.Root.GetService<FendaTec.Core.InterFaces.ILinkMaps>();
                string err = linkMaps.SaveBillRemark(billRemarkEntity);
                // The upload runs whether or not the save reported an error, and it runs before
                // the result is chosen.
                new Bizlogic.ConfigInfoService().UploadRemarksConfig();
                if (string.IsNullOrEmpty(err))
                {
                    return new FendaTec.Entity.ServiceResult
                    {
                        IsSuccess = true
                    };
                }
                return new FendaTec.Entity.ServiceResult
                {
                    IsSuccess = false,
                    ErrorMessge = err
                };
            }
            catch (Exception e)
            {
                // Any exception from conversion, saving or uploading is logged here and replaced
                // with a fixed message. Callers never receive the exception detail.
                LogHelper.Error("SaveBillRemark err", e);
                return new FendaTec.Entity.ServiceResult
                {
                    IsSuccess = false,
                    ErrorMessge = "保存整单备注异常"
                };
            }

        }
    }
}
