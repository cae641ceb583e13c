/*
 * Answers environment and network queries through mapped service classes: GetEnv and GetEnv2 both
 * return AppContext.Instance.Environment under Key, the second by calling the first, and
 * GetIPAddress returns the host's first IPv4 address.
 */
using System;
using System.Linq;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Bizlogic;
using FendaTec.Config;
using System.Net;
using System.Net.Sockets;

namespace FendaTec.Services.Device
{
    [ServiceMapper(Mapper = "GetEnv")]
    public class EnvService : ServiceSupplyLogic
    {

        [ServiceMethodExecuter(CallTarget = CallbackTargetOptions.CallbackMain | CallbackTargetOptions.CallbackSecond)]
        public ServiceResult GetEnv()
        {
            return new ServiceResult() { Data = new { Key = AppContext.Instance.Environment }, IsSuccess = true };
        }
    }

    [ServiceMapper(Mapper = "GetEnv2")]
    public class Env2 : ServiceSupplyLogic
    {
        [ServiceMethodExecuter(IgnoreCallback = false)]
        public ServiceResult Action()
        {
            // Delegating keeps GetEnv2's payload identical to GetEnv's, though the attributes on
            // the two methods differ.
            return new EnvService().GetEnv();
        }
    }

    [ServiceMapper(Mapper = "GetIPAddress")]
    public class IPAddressService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult GetIPAddress(dynamic obj)
        {
            // First throws when the host has no IPv4 address; unlike IPAddressGetterService, Data
            // here is the bare address string, not an object with Key.
            return new ServiceResult()
            {
                Data =
                Dns.GetHostEntry(Dns.GetHostName()).
                AddressList.Where(r => r.AddressFamily == AddressFamily.InterNetwork).First().ToString() ,
                IsSuccess = true
            };
        }
    }
}
