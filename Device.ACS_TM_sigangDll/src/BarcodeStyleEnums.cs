namespace Device.ACS_TM_sigangDll
{
    /// <summary>
    /// 打印样式
    /// E表示显示价格，N代表不显示价格
    /// </summary>
    public enum BarcodeStyleEnums
    {
        /// <summary>
        ///  W500E520C100 默认样式
        /// </summary>
        W500E520C100 = 50000,
        /// <summary>
        /// W500N530C100
        /// </summary>
        W500N530C100 = 50004,
        /// <summary>
        /// W500E520N30C100
        /// </summary>
        W500E520N30C100 = 50900
       
    }
}
