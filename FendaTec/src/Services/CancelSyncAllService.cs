/*
 * Handles "cancelsynccommidityall" requests and is registered as the cancel counterpart of
 * SyncAllCommodityService. It asks every open device of type "4" in the ILinkMaps registry to stop
 * syncing. Matching guids are collected into a list first. Each guid is then looked up again with
 * SearchByGuid, and the result is cast to BarcodeScaleController before CancelSync is called.
 */
namespace FendaTec.Services
{
    using System.Linq;
    using FendaTec.Actions;
    using FendaTec.Common;
    using FendaTec.Core;
    using FendaTec.Core.Container;
    using FendaTec.Core.InterFaces;
    using FendaTec.Device.Controller;
    using FendaTec.Entity;

    /// <summary>
    /// 取消商品数据同步
    /// </summary>
    [ServiceMapper(Mapper = "cancelsynccommidityall")]
    class CancelSyncAllService : ServiceSupplyLogic
    {
        /// <summary>
        /// 取消商品数据同步
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter(CancelType = typeof(SyncAllCommodityService))]
        public ServiceResult CancelSync()
        {
            RootFac.Root.GetService<ILinkMaps>().GetDeviceList().Where(i => i.devicetype == "4" && i.isopen == "1")
                .Select(i => i.guid)
                .ToList()
                .ForEach(d =>
                         {
                             // A guid with no instance from SearchByGuid is skipped, so an open
                             // entry that has no instance is not treated as an error.
                             var item = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(d);
                             if (item != null)
                             {
                                 (item as BarcodeScaleController).CancelSync();
                             }
                         });

            // Success and an empty Data object are returned even when no device matched the
            // filter.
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
