/*
 * Handles the "kdspushfront" service call by passing a fixed "pushkds" method and a fixed
 * description to a new PushFrontMessageService's Func; the dynamic argument is never read.
 */
using System;
using AutoMapper;
using FendaTec.Actions;
using FendaTec.Dao.DbContexts;
using FendaTec.Entity;
using FendaTec.Services.SellingGoods;
using FendaTec.Utils;

namespace FendaTec.Services.Kds
{
    [ServiceMapper(Mapper = "kdspushfront")]
    public class KDSTestService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]//执行方法  
        public void kdspushfront(dynamic dyc1) {
            
                PushFrontMessageService pspf = new PushFrontMessageService();
                pspf.Func(new { method = "pushkds", desc = "叫号链接不成功" });
        }
    }
}
