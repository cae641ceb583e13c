/*
 * Handles "delPrintModel" requests. A null or empty guid is rejected with an error message;
 * otherwise the guid is passed to a new PrinterModelController's DelPrintModel.
 */
namespace FendaTec.Services
{
    using FendaTec.Actions;
    using FendaTec.Device;
    using FendaTec.Entity;

    /// <summary>
    /// 删除打印模板
    /// </summary>
    [ServiceMapper(Mapper = "delPrintModel")]
    class DelPrintModelService
    {

        /// <summary>
        /// 删除打印模版
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult DelPrintModel(dynamic obj)
        {
            // A null guid is coalesced to an empty string so that one check covers both cases.
            string modelGuid = obj.guid ?? "";
            if (string.IsNullOrEmpty(modelGuid))
            {
                return new ServiceResult()
                {
                    IsSuccess = false,
                    ErrorMessge = "模板编号为空或不存在"
                };
            }
            var printerCtl = new PrinterModelController();
            printerCtl.DelPrintModel(modelGuid);
            // Success is reported whenever DelPrintModel returns without throwing; its outcome is
            // not checked.
            return new ServiceResult()
            {
                Data = new
                {
                },
                IsSuccess = true
            };
        }
    }
}
