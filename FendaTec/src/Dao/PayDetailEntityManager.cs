/*
 * Stores and reads payment detail rows for sales tickets through SqlSugar, using the Db client
 * from the DbContext base. Single and batch upserts match an existing row on ticket code, pay type
 * code and API order code, copy its id and update it, or insert when nothing matches. A static
 * lock makes these read-then-write upserts run one at a time. Other methods filter, page, flag
 * paid rows or move rows to a new ticket code; the paged search joins bill rows to filter by shop,
 * branch and status.
 */
namespace FendaTec.Dao
{
    using SqlSugar;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using FendaTec.Models;

    /// <summary>
    /// 支付明细数据库层
    /// </summary>
    public  class PayDetailEntityManager : DbContext<PayDetailEntity>
    {
        /// <summary>
        /// Static, so one lock object is shared by every instance of this manager.
        /// </summary>
        private static readonly object Lock = new object();

        private UserEntity _UserEntity = null;

        public PayDetailEntityManager()
          : base()
        {
            // Creates the table from the entity only when no table named after the entity type
            // exists; the constructor taking a UserEntity skips this check.
            if (!(Db.DbMaintenance.IsAnyTable(typeof(PayDetailEntity).Name, false)))
            {
                Db.CodeFirst.InitTables<PayDetailEntity>();
            }
        }

        public PayDetailEntityManager(UserEntity userEntity)
            : base()
        {
            this._UserEntity = userEntity;

        }

        /// <summary>
        /// 插入PayDetail表记录
        /// </summary>
        /// <param name="p"></param>
        public int InsertPayDetail(PayDetailEntity p)
        {
            var code = this.Db.Insertable<PayDetailEntity>(p).ExecuteCommand();
            return code;
        }

        /// <summary>
        /// 获取PayDetail表记录
        /// </summary>
        public List<PayDetailEntity> GetPaycodeList()
        {
            // Groups rows by paytypecode before returning them.
            return this.Db.Queryable<PayDetailEntity>().GroupBy(i => i.paytypecode).ToList();
        }

        /// <summary>
        /// 获取支付记录
        /// </summary>
        public object GetSalePaydetailsByParams(string shopcode, string branchcode, string starttime, string endtime, string tradeid, string orderstatus, string ticketstatue, string keyword, int pageindex, int pagesize)
        {
            //订单状态orderstatus，小票状态ticketstatue
            List<string> ordLst = orderstatus.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // RemoveEmptyEntries turns "1,,2" into ["1","2"], and an empty string into an empty
            // list, so that status filter is skipped.
            List<string> ticLst = ticketstatue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int DataCount = 0;
            // The left join matches bill rows on ticketcode, and the shop and branch filter
            // applies to the bill side.
            var list = this.Db.Queryable<PayDetailEntity, BillEntity>((p, b) => new object[] { JoinType.Left, b.ticketcode == p.ticketcode })
                .Where((p, b) => b.shopcode == shopcode && b.branchcode == branchcode)
                .WhereIF(!string.IsNullOrEmpty(starttime), (p, b) => DateTime.Parse(p.paytime) >= DateTime.Parse(starttime))//起始时间
                .WhereIF(!string.IsNullOrEmpty(endtime), (p, b) => DateTime.Parse(p.paytime) <= DateTime.Parse(endtime))//结束时间
                .WhereIF(!string.IsNullOrEmpty(tradeid), (p, b) => b.tradeid == tradeid)//订单编号
                .WhereIF(!string.IsNullOrEmpty(keyword), (p, b) => SqlFunc.Contains(b.ticketcode, keyword))//关键字支持模糊查询
                .WhereIF(ordLst?.Count > 0, (p, b) => ordLst.Contains(b.orderstatus))//订单状态
                .WhereIF(ticLst?.Count > 0, (p, b) => ticLst.Contains(b.ticketstatue))//小票状态
                .OrderBy((p, b) => p.paytime, OrderByType.Desc)//根据操作时间 倒序排列 最新的操作记录最先显示
                .ToPageList(pageindex, pagesize, ref DataCount);
            // DataCount is filled by ToPageList with the total match count, so callers get one
            // page plus the overall total.
            return new
            {
                Data = list,
                Counts = DataCount
            };
        }

        public int SaveOrUpdatePayDetail(PayDetailEntity pd)
        {
            lock (Lock)
            {
                // The three-column match is the identity used for upserts here.
                var p = this.Db.Queryable<PayDetailEntity>().Where(i => i.ticketcode == pd.ticketcode && i.paytypecode == pd.paytypecode && i.apiordercode == pd.apiordercode).First();
                if (p == null)
                {
                    return this.Db.Insertable<PayDetailEntity>(pd).ExecuteCommand();
                }
                // Copying the stored id makes the update target the existing row instead of
                // relying on the incoming id.
                pd.id = p.id;
                return this.Db.Updateable<PayDetailEntity>(pd).ExecuteCommand();
            }
        }

        public bool SaveOrUpdatePayDetail(List<PayDetailEntity> list)
        {
            lock (Lock)
            {
                // Each item is looked up and written on its own under the same lock, so earlier
                // items stay written if a later one throws.
                foreach (var pd in list)
                {
                    var p = this.Db.Queryable<PayDetailEntity>().Where(i => i.ticketcode == pd.ticketcode && i.paytypecode == pd.paytypecode && i.apiordercode == pd.apiordercode).First();
                    if (p == null)
                    {
                        Db.Insertable<PayDetailEntity>(pd).ExecuteCommand();
                    }
                    else
                    {
                        pd.id = p.id;
                        this.Db.Updateable<PayDetailEntity>(pd).ExecuteCommand();
                    }
                }
                // Returns true once every item is processed; an empty list returns true straight
                // away.
                return true;
            }
        }

        public int UpdateIsPayColumns(string ispay, string ticketcode)
        {
            // Sets ispay on every row with that ticketcode and returns the affected count; "1" is
            // the value GetPaySuccessList treats as paid.
            return this.Db.Updateable<PayDetailEntity>().SetColumns(b => new PayDetailEntity() { ispay = ispay }).Where(b => b.ticketcode == ticketcode).ExecuteCommand();
        }

        public int SaveOrUpdate(PayDetailEntity pd)
        {
            // Saveable picks insert or update by primary key, not by the three-column match used
            // in SaveOrUpdatePayDetail.
            return this.Db.Saveable<PayDetailEntity>(pd).ExecuteCommand();
        }

        /// <summary>
        /// 获取支付明细
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <param name="apiordercode"></param>
        /// <returns></returns>
        public PayDetailEntity GetPayDetailEntity(string ticketcode, string apiordercode)
        {
            // First yields null when no row matches, so callers must check for null.
            return this.Db.Queryable<PayDetailEntity>().Where(i => i.ticketcode == ticketcode && i.apiordercode == apiordercode).First();
        }

        /// <summary>
        /// 获取支付成功记录
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <returns></returns>
        public List<PayDetailEntity> GetPaySuccessList(string ticketcode)
        {
            return this.Db.Queryable<PayDetailEntity>().Where(i => i.ticketcode == ticketcode && i.ispay == "1").ToList();
        }

        /// <summary>
        /// 合并订单的时候 需要修改paydetail表里的ticketcode 和新订单保持一致 
        /// 这样才能通过订单查询支付结果
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <param name="newticketcode"></param>
        /// <returns></returns>
        public int UpdateOrderForComTab(string ticketcode, string newticketcode, string orderno, string neworderno)
        {
            // Moves every row of the old ticket to the new ticket code so payment results can be
            // found under the merged order; returns the number of rows changed.
            var code = this.Db.Updateable<PayDetailEntity>()
                .SetColumns(it => new PayDetailEntity()
                {
                    ticketcode = newticketcode,
                }).Where(it => it.ticketcode == ticketcode).ExecuteCommand();
            return code;
        }
    }
}
