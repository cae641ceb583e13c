/*
 * Records click counts per product for the updateSpuClick call. The request text is parsed into
 * SpuClickRequest, and each entry is written twice. It is saved or updated as a click record
 * stamped with the user's shop, branch and local time, and it is also pushed into the product
 * index's click count. Any exception fails the whole call and returns its message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Services.InnerService;
using FendaTec.Utils;
using System.Web.Security;
using System.Net.NetworkInformation;
using System.Management;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Bill
{
    [ServiceMapper(Mapper = "updateSpuClick")]
    public class SPUClickService
    {

        [ServiceMethodExecuter]
        public ServiceResult Act(object obj)
        {
            var result = new ServiceResult();
            var spuclickmanager = new SPUClickManager();
            var bizmanager = new SPUIndexManager();

            try
            {
                var user = LoginUserManager.Instance.UserEntity;
                var r = JsonConvert.DeserializeObject<SpuClickRequest>(obj.ToString());
                // A null list throws here and fails the call; entries written before a later
                // failure stay written.
                foreach (SpuClick spuclick in r.list)
                {
                    var spufotmat = new SPUClickNewEntity
                    {
                        shopcode = user.shopcode,
                        branchcode = user.branchcode,
                        spucode = spuclick.spucode,
                        clickcount = spuclick.clickcount,
                        updatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    };
                    spuclickmanager.SaveOrUpdate(spufotmat);
                    bizmanager.UpdateClickCount(spuclick.spucode, spuclick.clickcount);
                }
                result.IsSuccess = true;
            }
            catch (Exception e)
            {
                result.ErrorMessge = e.Message;
                result.IsSuccess = false;
                LogHelper.Error("updateSpuClick err", e);
            }
            return result;
        }
    }

    /// <summary>
    /// Request body: a list of product codes, each with its click count.
    /// </summary>
    public class SpuClickRequest
    {
        public List<SpuClick> list { get; set; }
    }
    public class SpuClick
    {
        public string spucode { get; set; }
        public int clickcount { get; set; }
    }


}
