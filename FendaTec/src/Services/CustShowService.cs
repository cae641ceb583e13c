/*
 * Handles "customerShow" requests. It forwards the request's type and text to the
 * DisplayController registered under its guid and reports SendOrder's result as IsSuccess.
 */
namespace FendaTec.Services
{
    using FendaTec.Actions;
    using FendaTec.Common;
    using FendaTec.Core;
    using FendaTec.Core.Container;
    using FendaTec.Core.InterFaces;
    using FendaTec.Device.Controller;
    using FendaTec.Entity;

    /// <summary>
    /// 消费者显示
    /// </summary>
    [ServiceMapper(Mapper = "customerShow")]
    public class CustShowService : ServiceSupplyLogic
    {
        /// <summary>
        /// 客显显示内容
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter]
        public ServiceResult CustDisplayShow(dynamic obj)
        {
            // type and text are passed through unchecked; their meaning is decided by SendOrder.
            string type = obj.type;
            string info1 = obj.text;
            string guid = obj.guid;
            var deviceHelper = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
            // This starts as true, so a guid with no registered instance reports success without
            // sending anything.
            var isSuccess = true;
            if (deviceHelper != null)
            {
                isSuccess = (deviceHelper as DisplayController).SendOrder(type, info1);
            }
            // Only IsSuccess is set here; Data stays unset.
            return new ServiceResult()
            {
                IsSuccess = isSuccess
            };
        }
    }
}
