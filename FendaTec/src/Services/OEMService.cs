/*
 * Builds the reply for the "getServerInfo" service by choosing a server code, reading service type
 * and hospital from the package-origin JSON, and querying a service-phone record with them. Fields
 * in the remote reply override the AppContext defaults only when they are present.
 */
using Newtonsoft.Json;
using System;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getServerInfo")]
    class OEMService
    {
        [ServiceMethodExecuter]
        public ServiceResult GetServerInfo()
        {
            string serverCode = AppContext.Instance.Servercode;
            // A non-empty "servercode" config value replaces the AppContext server code for the
            // query below.
            var dbServer = new ConfigInfoEntityManager().GetConfig("servercode");
            if (!string.IsNullOrEmpty(dbServer))
            {
                serverCode = dbServer;
            }
            string serviceType="0";
            string hospital = "";
            if (AppContext.Instance.PackageOrigin!=null)
            {
                dynamic packOrigin = JsonConvert.DeserializeObject(AppContext.Instance.PackageOrigin);
                if (packOrigin!=null)
                {
                    // Any servertype other than "1", including a missing one, maps to "0".
                    serviceType = (packOrigin.servertype == "1")?"1":"0";
                    hospital = packOrigin.servercode;
                }
            }
            var resule = new EvderiaManager().Queryservicetel(serverCode,serviceType,hospital, AppContext.Instance.AppCode);
            // A failed call or an empty result aborts with an exception carrying the error
            // message.
            if (!resule.IsSuccess || string.IsNullOrEmpty(resule.Result))
            {
                throw new Exception(resule.ErrorMessge.ToString());
            }
            dynamic obj = JsonConvert.DeserializeObject(resule.Result);
            string servtel = AppContext.Instance.Servertel;
            string businesstime="";
            // customerservicetel wins over tel. For example, with d empty and b "123", servtel
            // becomes "123". With both empty, the AppContext phone stays.
            if (obj.success=="1")
            {
                string d = (string)obj.data.customerservicetel;
                string b = (string)obj.data.tel;
                businesstime = ((string)obj.data.servicebusinesstime)??"";
                if (string.IsNullOrEmpty(d))
                {
                    if (!string.IsNullOrEmpty(b)) servtel = b;
                }
                else
                {
                    servtel = d;
                }
            }
            string severName = string.Empty;
            // The name is read even when success is not "1". A missing or empty name falls back to
            // AppContext.
            if (obj.data != null && obj.data.servername != null && obj.data.servername != "")
            {
                severName =(string)obj.data.servername;
            }
            else
            {
                severName = AppContext.Instance.Servername;
            }
            // ServerCode here is the AppContext value, not the database override used for the
            // query.
            return new ServiceResult() {  Data = new { ServerCode = AppContext.Instance.Servercode, ServerTel = servtel, ServerName = severName, AppName = AppContext.Instance.AppName, BusinessTime = businesstime } };

        }
    }
}
