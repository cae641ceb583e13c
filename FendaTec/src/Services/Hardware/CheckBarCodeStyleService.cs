/*
 * Checks whether a template barcode style is free to use: an empty style and a style already taken
 * each return a failure with Key "1", and any other style returns a success with Key "0". The
 * occupancy check is done by AddOrEditPrintModelService.ResolveBarStyle.
 */
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    //校验一下比如0123 是否被使用了
    [ServiceMapper(Mapper = "checkbarcodestyle")]
    public class CheckBarCodeStyleService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(PostAllFrame = true)]
        public ServiceResult CheckBarCodeStyle(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();

            // The null-conditional access leaves barcodestyle null when dyc itself is null, so the
            // empty check below rejects that case too.
            string barcodestyle = dyc?.barcodestyle;
            if (string.IsNullOrEmpty(barcodestyle))
            {
                result.errorCode = "0";
                result.ErrorMessge = "条码格式为空";
                result.IsSuccess = false;
                result.Data = new { Key = "1" };

                LogHelper.Error("条码格式为空", "设置模板条码格式判断");
                return result;
            }

            if (!string.IsNullOrEmpty(barcodestyle))
            {
                var styleAvailable = new AddOrEditPrintModelService().ResolveBarStyle(barcodestyle);

                if(styleAvailable==false)
                {
                    // A false result from ResolveBarStyle means the style's marker is already held
                    // by another barcode.
                    return new ServiceResult() { Data = new { Key = "1" }, errorCode = "0", IsSuccess = false, ErrorMessge = "此标识位已被其他条码占用，请更改！" };
                }
            }

            // On success errorCode is "1" while Key is "0", the reverse of both failure results
            // above.
            result = new ServiceResult()
            {
                Data = new { Key = "0" },
                errorCode = "1",
                IsSuccess = true,
                ErrorMessge = "校验成功"
            };
            return result;
        }
    }
}
