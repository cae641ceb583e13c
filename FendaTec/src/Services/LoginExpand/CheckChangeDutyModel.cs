/*
 * Groups shop, branch, user, shift and cashier details into settable string properties, with no
 * logic or validation of its own.
 */
using log4net;
using System.Web;
using Newtonsoft.Json;

namespace FendaTec.Services.LoginExpand
{
    /// <summary>
    /// 交班前校验实体
    /// </summary>
    public class CheckChangeDutyModel
    {
        /// <summary>
        /// Every property is a string with no initializer, so any field left unset stays null.
        /// </summary>
        public string shopcode { get; set; }
        public string userid { get; set; }
        public string branchcode { get; set; }
        public string changedutycode { get; set; }
        public string fullname { get; set; }
        public string branchname { get; set; }
        public string cashierrole { get; set; }
        public string maincashierflag { get; set; }
        public string maincashierip { get; set; }
        public string connectedmainip { get; set; } 
        
    }
}
