/*
 * Serves the LoadUserShot call by reading a stored debug user and making its JSON the logged-in
 * user.
 */
using System;
using FendaTec.Actions;
using FendaTec.Dao.DebugContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "LoadUserShot")]
    public class LoadUserShot
    {
        private DebugUserContext context;
        [ServiceMethodExecuter()]
        public ServiceResult Funtion(Object p)
        {
            DebugUser version = context.Query();
            // userjson must deserialize to UserEntity; the result replaces whatever user
            // LoginUserManager held.
            LoginUserManager.Instance.UserEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<UserEntity>(version.userjson);
            return new ServiceResult() { IsSuccess = true };
        }
    }

}
