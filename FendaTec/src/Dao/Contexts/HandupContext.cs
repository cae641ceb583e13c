/*
 * Saves suspended bills as JSON snapshots in the order database, tagged with the logged-in user's
 * shop and branch and a file-time stamp. HandupContext inserts, looks up, lists, counts and
 * deletes these snapshots. MergeDataContext copies bills with status "hangup" from the main
 * database into snapshots, then records the copy in MergeInfo so NeedMerged reports false
 * afterwards; MergeOldHandup does not consult NeedMerged itself.
 */
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;

namespace FendaTec.Dao.Contexts
{

    //账单挂起实体类 2023/02/03
    public class HandupShotEntity
    {
        //挂起主键 2023/02/03
        public int id {  get; set; }
        //店铺编码 2023/02/03
        public string shopcode { get; set; }
        //门店编号 2023/02/03
        public string branchcode { get; set; }
        //账单编码 2023/02/03
        public string ticketcode { get; set; }
        //账单对象json字符串 2023/02/03
        public string shot { get; set; }
        //操作时间 2023/02/04
        public Int64 operationtime { get; set; }   
    }

    public class HandupContext: DbContext<HandupShotEntity>
    {   
        public HandupContext()
        {
            if (!OrderDb.DbMaintenance.IsAnyTable(typeof(HandupShotEntity).Name, false))
            {
                OrderDb.CodeFirst.InitTables(typeof(HandupShotEntity));
            }
        }

        public void Save(string ticketcode,string s)
        {
            UserEntity u=LoginUserManager.Instance.UserEntity;
            // Always inserts, so saving the same ticketcode twice leaves two snapshots; ToFileTime
            // gives 100-nanosecond ticks since 1601 UTC, so a larger value means a later save.
            OrderDb.Insertable < HandupShotEntity >(new HandupShotEntity() { shopcode = u.shopcode, branchcode = u.branchcode, shot = s, ticketcode = ticketcode, operationtime = DateTime.Now.ToFileTime()}).ExecuteCommand();
        }

        public HandupShotEntity QueryEntity(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return OrderDb.Queryable<HandupShotEntity>().Where(i => i.ticketcode == ticketcode && i.shopcode == user.shopcode && i.branchcode == user.branchcode).First();
        }

    /// <summary>
    /// Throws when no snapshot matches, because the shot is read straight off the result of
    /// QueryEntity.
    /// </summary>
    public string Query(string ticketcode)
        {
            return QueryEntity(ticketcode).shot;
        }

        /// <summary>
        /// Each stored shot is parsed and the list is re-serialized as one JSON array, newest
        /// first: shots {"a":1} saved before {"b":2} come back as [{"b":2},{"a":1}]. A shot that is
        /// not valid JSON makes the whole call throw.
        /// </summary>
        public string QueryAll()
        {
            UserEntity user=LoginUserManager.Instance.UserEntity;           
            return JsonConvert.SerializeObject(OrderDb.Queryable<HandupShotEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).OrderBy(i=>i.operationtime, OrderByType.Desc).ToList().Select(i => i.shot).Select(i => JsonConvert.DeserializeObject(i)).ToArray());
        }
        /// <summary>
        /// Removes every snapshot with this ticketcode; the filter does not include shop or branch.
        /// </summary>
        public void Del(string ticketcode)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            OrderDb.Deleteable<HandupShotEntity>().Where(i =>  i.ticketcode == ticketcode).ExecuteCommand();
        }

        public int Count() {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            return OrderDb.Queryable<HandupShotEntity>().Where(i =>  i.shopcode == user.shopcode && i.branchcode == user.branchcode).Count();
        }

    }



    //合并记录 2023/02/04
    public class MergeInfo
    {
        //主键 2023/02/04
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        //合并时间 2023/02/04
        public DateTime mergetime { get; set; }
    }

    public class MergeDataContext : DbContext<MergeInfo>
    {
        public MergeDataContext()
        {
            if (!OrderDb.DbMaintenance.IsAnyTable(typeof(MergeInfo).Name, false))
            {
                OrderDb.CodeFirst.InitTables(typeof(MergeInfo));
            }
        }

        /// <summary>
        /// True only while MergeInfo has no rows, which holds until MergeOldHandup completes once.
        /// </summary>
        public bool NeedMerged()
        {
            if (OrderDb.Queryable<MergeInfo>().Count() == 0)
                return true;
            return false;
        }

        /// <summary>
        /// For each bill with status "hangup", loads its commodities, pay details and discount
        /// details by ticketcode, using empty lists where none come back, then saves the whole bill
        /// as a snapshot. The MergeInfo row is inserted last, so if a save throws, NeedMerged still
        /// reports true.
        /// </summary>
        public void MergeOldHandup()
        {
            List<BillEntity> billEntities = Db.Queryable<BillEntity>().Where(it => it.ticketstatue == "hangup").ToList();
            billEntities?.ForEach(i => { i.commoditys = Db.Queryable<BillCommodityEntity>().Where(it => it.ticketcode == i.ticketcode).ToList(); });
            billEntities?.ForEach(i => { if (i.commoditys == null) { i.commoditys = new List<BillCommodityEntity>(); } });            
            billEntities?.ForEach(i => { i.paydetails = Db.Queryable<PayDetailEntity>().Where(it => it.ticketcode == i.ticketcode).ToList(); });
            billEntities?.ForEach(i => { if (i.paydetails == null) { i.paydetails = new List<PayDetailEntity>(); } });        
            billEntities?.ForEach(i => { i.discountdetails = Db.Queryable<DisCountDetailEntity>().Where(it => it.ticketcode == i.ticketcode).ToList(); });
            billEntities?.ForEach(i => { if (i.discountdetails == null) { i.discountdetails = new List<DisCountDetailEntity>(); } });
            billEntities?.ForEach(c => {
                // Each snapshot gets the logged-in user's shop and branch, not values taken from
                // the bill.
                new HandupContext().Save(c.ticketcode, JsonConvert.SerializeObject(c));
                return; });
            OrderDb.Insertable<MergeInfo>(new MergeInfo() { mergetime = DateTime.Now }).ExecuteCommand();
        }
    }
}
