using System;

namespace FendaTec.Core.DeviceComm
{
    using FendaTec.Models;
    /// <summary>
    /// 接口类-所有逻辑 都通过这个入口
    /// </summary>
    internal abstract class IDeviceFactory: ICounterScales
    {
        /// <summary>
        /// 同步商品至条码秤
        /// </summary>
        public abstract void SyncCommoditytoBarcodeScale(string ss);

        /// <summary>
        /// The view-model overload reports success as a bool, while the string overload returns
        /// nothing.
        /// </summary>
        public abstract bool SyncCommoditytoBarcodeScale(BarcodeScaleVM ss);

        /// <summary>
        /// 回调函数
        /// </summary>
        /// <param name="action"></param>
        public virtual void CallBackMethod(Action<string, int> action)
        {

        }
    }
}
