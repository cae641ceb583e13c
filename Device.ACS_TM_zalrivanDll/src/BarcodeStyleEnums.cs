namespace Device.ACS_TM_zalrivanDll
{
    /// <summary>
    /// 条码格式枚举
    /// </summary>
    public enum BarcodeStyleEnums
    {
        /// <summary>
        /// SetDevice and SetBarcodestyle accept only names declared here.
        /// </summary>
        W500E520C100
    }
}
