/*
 * Returns the names of the printers installed on the local machine as a list inside a successful
 * ServiceResult.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;

namespace FendaTec.Services
{
    /// <summary>
    /// 获取打印机
    /// </summary>
    [ServiceMapper(Mapper = "getDrivePrinter")]
    public class DriveNameService 
    {
        #region IServiceEvent 成员

        [ServiceMethodExecuter]
        public ServiceResult GetDrivePrinter(dynamic obj)
        {

            // OfType<string> turns the non-generic InstalledPrinters collection into typed
            // strings. With no printers installed, the list is empty.
            return new FendaTec.Entity.ServiceResult() { Data = new { list = PrinterSettings.InstalledPrinters.OfType<string>().ToList() }, IsSuccess = true };
        }

        #endregion
    }
}
