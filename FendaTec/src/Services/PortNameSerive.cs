/*
 * Handles "getPortName" by returning the system's serial port names as Data.list; the argument is
 * unused.
 */
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using System.IO.Ports;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getPortName")]
    public class PortNameSerive
    {
        [ServiceMethodExecuter]
        public ServiceResult GetPortName(object obj)
        {
            return new ServiceResult { Data = new { list = SerialPort.GetPortNames().ToList() }, IsSuccess = true };
        }
    }
}
