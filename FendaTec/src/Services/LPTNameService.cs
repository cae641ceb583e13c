/*
 * Handles "getLPTName" by returning the port names from RegHelper.GetAllLPT as Data.list; the
 * argument is ignored and success is always reported.
 */
using System.IO.Ports;
using System.Linq;
using System.Management;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Entity;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getLPTName")]
    public class LPTNameService
    {
        [ServiceMethodExecuter]
        public ServiceResult GetLPTName(object obj)
        {
            return new ServiceResult { Data = new {list = RegHelper.GetAllLPT().ToList() }, IsSuccess = true };
        }
      
    }
}
