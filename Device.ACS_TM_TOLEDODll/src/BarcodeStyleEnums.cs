namespace Device.ACS_TM_TOLEDODll
{
    /// <summary>
    /// 条码格式枚举
    /// </summary>
    public enum BarcodeStyleEnums
    {
        W500E520C100,
        W500N530C100,
        W500E520N530C100,
        W600N430C100
    }
}
