/*
 * Declares plain data classes for a phone login request and a nested user result, plus a service
 * class tagged with the mapper key "scanlogin" whose single method builds and returns a new
 * ServiceResult without reading its argument.
 */
using System.Windows.Forms;
using log4net;
using System.Management;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using FendaTec.Actions;
using Newtonsoft.Json.Linq;
using FendaTec.Entity;

using Newtonsoft.Json;
namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// Every property is a string, so flags and IP addresses are carried as text.
    /// </summary>
    public class PhoneLoginModel
    {
      public string identitykey {get;set;}
       public string certificate {get;set;}
       public  string identitytype {get;set;}
       public string reqyzm{get;set;}
        public string platfromcode { get; set; }
        public string yztype { get; set; }
        public string cashierrole {get;set;}
        public string maincashierflag {get;set;}
        public string maincashierip {get;set;}
        public string connectedmainip {get;set;}



    }

    public class User
    {
        public string uid { get; set; }
        public string username { get; set; }
        public string nickname { get; set; }
        public string userstate { get; set; }
        public string registersource { get; set; }
        public string phone { get; set; }
        public string token { get; set; }
    }

    public class UserData
    {
        public User user { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// The classes nest as UserResult.data.user, and success is kept as a string rather than a
    /// bool.
    /// </summary>
    public class UserResult
    {
        public UserData data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }

    }




    [ServiceMapper(Mapper = "scanlogin")]
    public class ScanLoginService : ServiceSupplyLogic
    {
        /// <summary>
        /// 扫码登录
        /// </summary>
        [ServiceMethodExecuter()]
        public ServiceResult ScanLogin(dynamic dyc)
        {
            // The dyc argument is not read; the result carries whatever defaults ServiceResult's
            // constructor sets.
            var rtobj = new ServiceResult();
            return rtobj;
        }
    }
}
