namespace Device.PrintDll.TicketPrinter
{
    /// <summary>
    /// “FX帆歆FX-502" 的打印机
    /// </summary>
    public class FX : DEFAULT
    {
    }
}
