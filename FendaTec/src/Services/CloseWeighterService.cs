/*
 * Handles "closeWeighter" requests, registered as the cancel counterpart of GetScaleWeightService.
 * It reads guid from the request, looks up that device's instance in ILinkMaps, and closes it as
 * an ElectronicScaleController.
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
    /// 关闭重量机
    /// </summary>
    [ServiceMapper(Mapper = "closeWeighter")]
    class CloseWeighterService : ServiceSupplyLogic
    {
        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [ServiceMethodExecuter(CancelType = typeof(GetScaleWeightService))]
        public ServiceResult CloseWeighter(dynamic obj)
        {
            string guid = obj.guid;
            var deviceHelper = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(guid);
            // An unknown guid is not an error: nothing is closed, and success is still returned
            // with an empty Data object.
            if (deviceHelper != null)
            {
                (deviceHelper as ElectronicScaleController).CloseDevice();
            }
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
