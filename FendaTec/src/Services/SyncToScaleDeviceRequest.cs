namespace FendaTec.Services
{
    /// <summary>
    /// 下发商品的目标条码秤
    /// </summary>
    public class SyncToScaleDeviceRequest
    {
        /// <summary>
        /// 条码秤设备guid
        /// </summary>
        public string guid { get; set; }
    }
}
