/*
 * Handles "cancelsynccommidity" requests, registered through CancelType as the cancel counterpart
 * of SyncCommodityService. It filters the ILinkMaps device list to open entries of type "4" and
 * takes their guids. It resolves each guid to its instance and calls CancelSync on it as a
 * BarcodeScaleController. Every request cancels the sync on all such devices, not on one chosen
 * device.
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
    [ServiceMapper(Mapper = "cancelsynccommidity")]
    class CancelSyncService: ServiceSupplyLogic
    {
        /// <summary>
        /// 取消商品数据同步
        /// </summary>
        /// <returns></returns>
        [ServiceMethodExecuter(CancelType = typeof(SyncCommodityService))]
        public ServiceResult CancelSync()
        {
            RootFac.Root.GetService<ILinkMaps>().GetDeviceList().Where(i => i.devicetype == "4" && i.isopen == "1")
                .Select(i => i.guid)
                .ToList()
                .ForEach(d =>
                         {
                             // A null lookup result means the guid has no instance, and that
                             // device is skipped silently.
                             var item = RootFac.Root.GetService<ILinkMaps>().SearchByGuid(d);
                             if (item != null)
                             {
                                 (item as BarcodeScaleController).CancelSync();
                             }
                         });

            // An empty Data object and IsSuccess true are returned however many devices were
            // cancelled, including none.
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
