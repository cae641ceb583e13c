/*
 * Fetches the property group list from the remote service, builds a GroupTree from it and
 * publishes it on RuntimeContext. It then saves the tree's JSON through GroupManager, creating a
 * new record or updating the stored one. Finally it reloads the runtime tree from the record read
 * before saving. Any remote failure throws before the local record is touched.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Algorithm;
using FendaTec.Common;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadGroupData : ServiceSupplyLogic
    {
        [ServiceMethodExecuter()]
        public void Func()
        {
            dynamic obj = JsonConvert.DeserializeObject(GetInstance<EvderiaManager>().GetPropertysGroup().Result);
            // The success flag is compared as a string, so only a value rendering as "1" counts as
            // success.
            if ("1".Equals(obj.success.ToString()))
            {
                // When the response has no groups, null is passed to Init.
                var json = obj.data.groups !=null? obj.data.groups.ToObject<List<FendaTec.Entity.Groups>>():null;
                GroupTree tree = new GroupTree();
                tree.Init(json);
                RuntimeContext.Instance.Group = tree;
            }
            else {
                throw new Exception(obj.errorMsg.ToString());
            }
            GroupManager gm = new GroupManager();
            GroupEntity gEntity = gm.GetGroupEntity();
            if (RuntimeContext.Instance.Group != null)
            {
                if (gEntity == null || string.IsNullOrEmpty(gEntity.id))
                {
                    // A new record gets a fresh GUID and takes shop, branch and user from the
                    // logged-in user.
                    GroupEntity entity = new GroupEntity();
                    entity.id = Guid.NewGuid().ToString();
                    entity.shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    entity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    entity.userid = LoginUserManager.Instance.UserEntity.userid;
                    entity.value = RuntimeContext.Instance.Group.GetGroupJson();
                    entity.createtime = DateTime.Now;
                    entity.updatetime = DateTime.Now;
                    gm.InsertGroupEntity(entity);
                    LogHelper.Info("新增分组数据成功", "【新增分组信息】");
                }
                else {
                    gEntity.value = RuntimeContext.Instance.Group.GetGroupJson();
                    gEntity.updatetime = DateTime.Now;
                    // The existing record goes back through InsertGroupEntity with its id
                    // unchanged, now holding the current tree JSON.
                    gm.InsertGroupEntity(gEntity);
                    LogHelper.Info("更新分组数据成功", "【新增分组信息】");
                }
            }
            // 如果数据库中有分组数据并且有值，则用其更新当前分组数据
            if (gEntity != null && !string.IsNullOrEmpty(gEntity.value))
            {
                if (RuntimeContext.Instance.Group == null)
                {
                    RuntimeContext.Instance.Group = new GroupTree();
                }
                RuntimeContext.Instance.Group.SetGroupJson(gEntity.value);
                LogHelper.Info("分组数据更新成功", "【获取分组信息】");
            }
        }
    }
}
