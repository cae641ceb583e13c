/*
 * Wraps a login check reply, with the success and error details as strings and the payload nested
 * in data.
 */
using Newtonsoft.Json;

namespace FendaTec.Services.LoginExpand
{
    public class CheckLoginResult
    {
        public CheckLoginData data { get; set; }    
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }
}
