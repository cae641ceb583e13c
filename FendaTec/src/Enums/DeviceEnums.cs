namespace FendaTec.Enums
{
    /// <summary>
    /// All eleven members sit at the same positions as in DeviceConfigcodeEnums and
    /// DeviceConfignameEnums; for example, Cashbox, device_cashbox and 钱箱 are each 6. Add or
    /// reorder members in all three together.
    /// </summary>
    public enum DeviceEnums
    {
        /// <summary>
        ///小票打印机
        /// </summary>
        TicketPrinter,

        /// <summary>
        /// 标签打印机
        /// </summary>
        LabelPrinter,

        /// <summary>
        /// 标价机
        /// </summary>
        PricePrinter,

        /// <summary>
        /// 电子称
        /// </summary>
        ElectronicScale,

        /// <summary>
        /// 条码秤
        /// </summary>
        BarcodeScale,

        /// <summary>
        /// 客显
        /// </summary>
        Display,

        /// <summary>
        /// 钱箱
        /// </summary>
        Cashbox,

        /// <summary>
        /// 叫号显示屏
        /// </summary>
        kds,
        
        /// <summary>
        /// 三联单打印机
        /// </summary>
        triplicate,
        
        /// <summary>
        /// 车辆识别
        /// </summary>
        VehicleIdentify,
        
        /// <summary>
        /// IC卡设备
        /// </summary>
        IDCard
    }
}
