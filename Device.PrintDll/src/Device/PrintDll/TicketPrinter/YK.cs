using Device.PrintDll.Models;

namespace Device.PrintDll.TicketPrinter
{
    /// <summary>
    /// 摇卡打印机
    /// </summary>
    public class YK : DEFAULT
    {
    }
}
