using Device.PrintDll.Models;

namespace Device.PrintDll.TicketPrinter
{
    /// <summary>
    /// 帕捷打印机
    /// </summary>
    public class PD : DEFAULT
    {
    }
}
