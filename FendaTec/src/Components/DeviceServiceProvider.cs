/*
 * Implements IDeviceServiceProvider with an empty SetPrinter, so passing a configurator has no
 * effect; the class holds only a logger.
 */
using System.Reflection;
using log4net;
using FendaTec.Core.InterFaces;
using FendaTec.Core.InterFaces.PrintModuleI;

namespace FendaTec.Components
{
    /// <summary>
    /// 设备支持器
    /// 
    /// 打印机
    /// 客显
    /// 电子秤
    /// 条码秤
    /// 标签打印机
    /// </summary>
    public class DeviceServiceProvider : IDeviceServiceProvider
    {
        protected static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void SetPrinter(IPrinterConfigurator configurator) { }
    }
}
