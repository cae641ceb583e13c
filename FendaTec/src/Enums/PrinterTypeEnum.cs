namespace FendaTec.Enums
{
    /// <summary>
    /// How a printer is connected. The values are the device's linktype codes ("0" USB, "1"
    /// Bluetooth, "2" serial port, "3" parallel port, "4" Windows driver, "5" network), which the
    /// code turns into a member with Enum.GetName or a cast.
    /// </summary>
    public enum PrinterTypeEnum
    {
        USB = 0,
        Bluetooth = 1,
        SerialPort = 2,
        LPT = 3,
        Drive = 4,
        Network = 5
    }
}
