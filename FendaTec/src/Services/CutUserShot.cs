/*
 * Handles the "CutUserShot" service call. It serializes the logged-in user to JSON and inserts it,
 * with the current time, as a DebugUser row through the DebugUserContext field.
 */
using System;
using Newtonsoft.Json;
using SqlSugar;
using FendaTec.Actions;
using FendaTec.Dao.DebugContexts;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "CutUserShot")]
    public class CutUserShot
    {
        DebugUserContext context;

        [ServiceMethodExecuter]
        public ServiceResult Funtion(object p)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            DebugUser model = new DebugUser() {
                userjson = JsonConvert.SerializeObject(user),
                createtime = DateTime.Now
            };
            this.context.Insert(model);

            return new ServiceResult
            {
                IsSuccess = true
            };
        }
    }

    public class DebugUser
    {
        /// <summary>
        /// id is an identity primary key, so the database assigns it and the insert leaves it
        /// unset.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { set; get; }
        public string userjson { set; get; }
        public DateTime createtime { set; get; }
    }
}
