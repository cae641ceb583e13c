/*
 * Pairs a result object with user info data; both are typed object, with no behavior or checks.
 */
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadUserDataResult
    {
        public  object ResultObj { get; set; }
        public object UserInfoData { get; set; }
    }
}
