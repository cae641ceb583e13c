/*
 * Plain holder for the data part of a login check reply, with every status and flag kept as a
 * string.
 */
using Newtonsoft.Json;

namespace FendaTec.Services.LoginExpand
{
    public class CheckLoginData
    {
        public string expiredstatus { get; set; }
        public string loginstatus { get; set; }
        public string access_code { get; set; }
        public string shopcode { get; set; }
        public string singlebranch { get; set; }
        public string username { get; set; }
    }
}
