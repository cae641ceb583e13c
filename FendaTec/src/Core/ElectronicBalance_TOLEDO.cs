/*
 * Balance driver that acts only in OpenCom, which passes a SUCCESS ResponseEntity to
 * CallBackInvoke; closing, the weight loop and Init have empty bodies.
 */
using System.IO.Ports;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Utils;

namespace FendaTec.Core
{
    class ElectronicBalance_TOLEDO : ElectronicBalanceBase
    {
        public override void CloseCom()
        {
        }

        public override void GetWeightLoop()
        {
        }

        public override void Init(string s)
        {
            //不支持
        }

        public override void OpenCom()
        {

            CallBackInvoke(new ResponseEntity() { code = ResponseCode.SUCCESS });
        }

    }
}
