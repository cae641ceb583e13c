/*
 * Plain string-only data shapes for configuration entries and for the JSON envelopes that carry
 * them. Property names are lower-case to line up with the JSON keys they are bound to.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Manager;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// A single configuration entry, identified by configcode and scoped by rangetype, together
    /// with its value, version and extra parameters.
    /// </summary>
    public class ConfigModel
    {
        public string version { get; set; }
        public string configcode {get;set;}
        public string configvalue {
            get;
            set;
        }
        public string extraparam {
            get;
            set;
        
        }
        public string rangetype {
            get; set;
        }
    }

    /// <summary>
    /// The same entry fields as ConfigModel plus devicecode, so a saved value can be tied to one
    /// device.
    /// </summary>
    public class SaveConfigModel
    {
        public string configcode { get; set; }
        public string rangetype { get; set; }
        public string devicecode { get; set; }
        public string configvalue { get; set; }
        public string version { get; set; }
        public string extraparam { get; set; }
    }

    /// <summary>
    /// The full stored form of a configuration entry, adding ownership (shop, branch, user, server,
    /// device) and audit fields, all of which are kept as strings.
    /// </summary>
    public class ConfigDataItem
    {
        public string ID { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public string username { get; set; }
        public string servercode { get; set; }
        public string devicecode { get; set; }
        public string configcode { get; set; }
        public string rangetype { get; set; }
        public string configvalue { get; set; }
        public string extraparam { get; set; }
        public string version { get; set; }
        public string configid { get; set; }
        public string createuser { get; set; }
        public string createtime { get; set; }
        public string updatetime { get; set; }
        public string updateuser { get; set; }
    }

    public class Data
    {
        public List<ConfigDataItem> list { get; set; }
    }

    /// <summary>
    /// Response envelope of the form {data:{list:[...]}, success, errorCode, errorMsg}, where
    /// success is a string rather than a bool.
    /// </summary>
    public class ConfigRoot
    {
        public Data data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
    }


    public class ConfigData
    {
        public string configcode { get; set; }
        public string version { get; set; }
    }
    public class ResultData
    {
        public List<ConfigData> list { get; set; }
    }

    /// <summary>
    /// Save response envelope whose list holds only configcode and version pairs. errorMsgEn starts
    /// as an empty string, so it is not null when the JSON omits it.
    /// </summary>
    public class SaveConfigDataRoot
    {
        public ResultData data { get; set; }
        public string success { get; set; }
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
        public string errorMsgEn { get; set; } = "";
    }
   
}
