namespace FendaTec.Cache
{
    /// <summary>
    /// 缓存键的前缀
    /// </summary>
    public enum CacheTypeEnum
    {
        DeviceListService,
        GetPrintModelListService
    }
}
