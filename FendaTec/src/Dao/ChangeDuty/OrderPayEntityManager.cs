/*
 * Wraps five entity tables, each in its own DbContext subclass, and all follow one pattern. The
 * parameterless constructor creates the table through SqlSugar code-first when it is missing, and
 * the other methods read or write through the inherited Db client. Every read is limited to a shop
 * code and branch code. These come from the logged-in user in LoginUserManager, or from optional
 * arguments that fall back to the user's values when blank, and most reads also filter on a
 * changedutycode. Single-row lookups load all matches and return the first or null, while writes
 * return SqlSugar's affected-row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using FendaTec.Core;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Models.ChangeDuty;

namespace FendaTec.Dao.ChangeDuty
{
    /// <summary>
    /// Reads and writes OrderPayEntity rows; the query methods differ only in which columns they
    /// match.
    /// </summary>
    public class OrderPayEntityManager : DbContext<OrderPayEntity>
    {
        private OrderPayEntity _OrderPayEntity;


        /// <summary>
        /// Looks for the table by the entity's class name without SqlSugar's cached table list, and
        /// creates it from OrderPayEntity's mapping if it is absent.
        /// </summary>
        public OrderPayEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderPayEntity).Name, false))
                Db.CodeFirst.InitTables<OrderPayEntity>();
        }

        /// <summary>
        /// Only stores the given entity and skips the table check, so the query methods on such an
        /// instance need the table to exist already.
        /// </summary>
        public OrderPayEntityManager(OrderPayEntity OrderPayDetail)
        {
            _OrderPayEntity = OrderPayDetail;
        }


        /// <summary>
        /// Returns the rows for one handover code. A blank shopcode or branchcode falls back to the
        /// logged-in user's value, so passing another store's codes reads that store instead.
        /// WhereIF adds the billsource filter only when it is non-empty. Example:
        /// GetOrderPayEntityList("A1") returns every row of the user's shop and branch with code
        /// A1, whatever its billsource.
        /// </summary>
        public List<OrderPayEntity> GetOrderPayEntityList(string changedutycode,string shopcode="",string branchcode="",string billsource="")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }

            if (String.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }

            return Db.Queryable<OrderPayEntity>()
                .Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode)
                .WhereIF(!String.IsNullOrEmpty(billsource),it=> it.billsource == billsource).ToList();

        }

        /// <summary>
        /// Uses the same shop and branch fallback as GetOrderPayEntityList, but ordertype and
        /// paycodeexpand are always part of the filter. An empty string is compared as a value
        /// rather than skipped, so it never widens the result.
        /// </summary>
        public List<OrderPayEntity> QueryOrderPayEntityList(string changedutycode,string ordertype,string paycodeexpand, string shopcode = "", string branchcode = "")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }

            if (String.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }

            return Db.Queryable<OrderPayEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode && it.ordertype == ordertype&&it.paycodeexpand==paycodeexpand).ToList();

        }

        /// <summary>
        /// Finds the stored copy of a row by matching eight of its fields rather than a key. Shop
        /// and branch come from the logged-in user and not from order. paytotal and paytime must
        /// equal the stored values exactly for the row to be found.
        /// </summary>
        public OrderPayEntity GetOrderPayEntity(OrderPayEntity order)
        {
            
            var userModel = LoginUserManager.Instance.UserEntity;
           var  list = Db.Queryable<OrderPayEntity>()
                .Where(it => 
                    it.shopcode == userModel.shopcode && 
                    it.branchcode == userModel.branchcode && 
                    it.changedutycode == order.changedutycode &&
                    it.ticketcode == order.ticketcode &&
                    it.paytype == order.paytype &&
                    it.paycode == order.paycode &&
                    it.paytotal == order.paytotal &&
                    it.paytime == order.paytime).ToList();

            // The ?? branch is reached only when the first element itself is null. With no rows
            // the method returns null, so callers must check for it.
            if (list != null && list.Count > 0)
                return list.FirstOrDefault() ?? new OrderPayEntity();

            return null;

        }


        /// <summary>
        /// Has no handover-code filter. It returns every row of the user's shop and branch whose
        /// createtime is later than a fixed cutoff, which Convert.ToDateTime parses from the string
        /// literal using the current culture.
        /// </summary>
        public List<OrderPayEntity> GetOrderPayEntityList()
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            var shopcode = userModel.shopcode;
            var branchcode = userModel.branchcode;
          
            return Db.Queryable<OrderPayEntity>()
                .Where(it => it.shopcode == shopcode && it.branchcode == branchcode&&it.createtime>Convert.ToDateTime("2022-05-01")).ToList();

        }

        public int InsertOrderPayEntity(OrderPayEntity account)
        {
            // Returns the number of affected rows as reported by ExecuteCommand.
            return Db.Insertable(account).ExecuteCommand();
        }

        public int InsertOrderPayEntityList(List<OrderPayEntity> account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// Updateable matches each row by its primary key, so the entities must carry the key of an
        /// existing row; a row with no match is not inserted.
        /// </summary>
        public int UpdateOrderPayEntityList(List<OrderPayEntity> account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }

        /// <summary>
        /// Saveable decides row by row: a row whose primary key already exists is updated and any
        /// other row is inserted. This lets one call store a mix of new and existing rows.
        /// </summary>
        public int SaveOrUpdate(List<OrderPayEntity> list)
        {
            return Db.Saveable(list).ExecuteCommand();
        }
    }

    /// <summary>
    /// Manages OrderFirstChangeDutyEntity rows, which are read per shop and branch only, with no
    /// handover code.
    /// </summary>
    public class OrderFirstChangeDutyEntityManager : DbContext<OrderFirstChangeDutyEntity>
    {
        private OrderFirstChangeDutyEntity _OrderFirstChangeDutyEntity;

        public OrderFirstChangeDutyEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderFirstChangeDutyEntity).Name, false))
                Db.CodeFirst.InitTables<OrderFirstChangeDutyEntity>();
        }

        /// <summary>
        /// Only stores the entity and does not check for the table or create it.
        /// </summary>
        public OrderFirstChangeDutyEntityManager(OrderFirstChangeDutyEntity OrderPayDetail)
        {
            _OrderFirstChangeDutyEntity = OrderPayDetail;
        }
        /// <summary>
        /// Loads every row of the user's shop and branch with no ordering and returns the first
        /// one. If several rows exist, which one comes back depends on the database; the result is
        /// null when there are none.
        /// </summary>
        public OrderFirstChangeDutyEntity GetOrderFirstChangeDuty()
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<OrderFirstChangeDutyEntity > ()
                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode).ToList();
            if (list != null && list.Count > 0)
                return list.FirstOrDefault() ?? new OrderFirstChangeDutyEntity ();

            return null;

        }

        public int InsertOrderFirstChangeDutyEntity(OrderFirstChangeDutyEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int UpdateOrderFirstChangeDutyEntity(OrderFirstChangeDutyEntity account)
        {
            // Updates by primary key, so account must come from an earlier read or carry its key.
            return Db.Updateable(account).ExecuteCommand();
        }
    }


    /// <summary>
    /// Manages OrderPayDetailSummaryEntity rows, one lookup per handover code and paycodeexpand,
    /// plus a list per handover code.
    /// </summary>
    public class OrderPaySummaryEntityManager : DbContext<OrderPayDetailSummaryEntity>
    {
        private OrderPayDetailSummaryEntity _OrderPayDetailSummaryEntity;

        public OrderPaySummaryEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderPayDetailSummaryEntity).Name, false))
                Db.CodeFirst.InitTables<OrderPayDetailSummaryEntity>();
        }

        public OrderPaySummaryEntityManager(OrderPayDetailSummaryEntity OrderPayDetail)
        {
            _OrderPayDetailSummaryEntity = OrderPayDetail;
        }
        /// <summary>
        /// Matches the handover code and paycodeexpand within the logged-in user's shop and branch,
        /// then returns the first match or null. Unlike GetOrderPayDetailEntityList, shop and
        /// branch cannot be passed in here.
        /// </summary>
        public OrderPayDetailSummaryEntity GetOrderPayDetailEntity(string changedutycode,string paycodeexpand)
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<OrderPayDetailSummaryEntity > ()
                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode&&it.changedutycode==changedutycode&&it.paycodeexpand==paycodeexpand).ToList();
            if (list != null && list.Count > 0)
                return list.FirstOrDefault() ?? new OrderPayDetailSummaryEntity ();

            return null;

        }
        /// <summary>
        /// Returns every summary row of a handover code; a blank shop or branch code falls back to
        /// the logged-in user's value. When nothing matches the list is empty rather than null.
        /// </summary>
        public List<OrderPayDetailSummaryEntity> GetOrderPayDetailEntityList(string changedutycode, string shopcode = "", string branchcode = "")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }       

            if (string.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }
            var list = Db.Queryable<OrderPayDetailSummaryEntity>()
                .Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode).ToList();

            return list;

        }

        public int InsertOrderPayDetailEntity(OrderPayDetailSummaryEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int UpdateOrderPayDetailEntity(OrderPayDetailSummaryEntity account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }
    }


    /// <summary>
    /// Manages OrderSkuEntity rows with list, single-row, batch and save-or-update access.
    /// </summary>
    public class OrderSkuEntityManager : DbContext<OrderSkuEntity>
    {
        private OrderSkuEntity _OrderSkuEntity;

        public OrderSkuEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderSkuEntity).Name, false))
                Db.CodeFirst.InitTables<OrderSkuEntity>();
        }

        public OrderSkuEntityManager(OrderSkuEntity OrderPayDetail)
        {
            _OrderSkuEntity = OrderPayDetail;
        }


        public List<OrderSkuEntity> GetOrderSkuEntityList(string changedutycode,string shopcode="",string branchcode="", string billsource="")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }

            if (String.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }

            return Db.Queryable<OrderSkuEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode).WhereIF(!string.IsNullOrEmpty(billsource), it => it.billsource == billsource).ToList();

        }

        /// <summary>
        /// Matches like GetOrderSkuEntityList but also requires the single skucode written into the
        /// query, so only lines for that one item come back.
        /// </summary>
        public List<OrderSkuEntity> GetOrderBjfSkuEntityList(string changedutycode, string shopcode = "", string branchcode = "", string billsource = "")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            if (string.IsNullOrEmpty(shopcode))
            {
                shopcode = userModel.shopcode;
            }

            if (String.IsNullOrEmpty(branchcode))
            {
                branchcode = userModel.branchcode;
            }

            return Db.Queryable<OrderSkuEntity>().Where(it => it.shopcode == shopcode && it.branchcode == branchcode && it.changedutycode == changedutycode && it.skucode== "bjf-sku-0000-0001").WhereIF(!string.IsNullOrEmpty(billsource), it => it.billsource == billsource).ToList();

        }

        /// <summary>
        /// Finds a line by handover code, skucode, tableno and chargescode in the user's shop and
        /// branch. All four must match exactly, and the first match or null is returned.
        /// </summary>
        public OrderSkuEntity GetOrderSkuEntity(string changedutycode, string skucode, string tableno, string chargescode)
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            var list = Db.Queryable<OrderSkuEntity>()
                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && 
                             it.changedutycode == changedutycode
                             && it.skucode == skucode
                             && it.tableno == tableno
                             && it.chargescode == chargescode
                       ).ToList();
            if (list != null && list.Count > 0)
                return list.FirstOrDefault() ?? new OrderSkuEntity();

            return null;
        }

        public int InsertOrderSkuEntity(OrderSkuEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int InsertOrderSkuEntityList(List<OrderSkuEntity> account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        /// <summary>
        /// Each entity is matched by its primary key; entities without a matching row change
        /// nothing.
        /// </summary>
        public int UpdateOrderSkuEntityList(List<OrderSkuEntity> account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }

        public int UpdateOrderSkuEntity(OrderSkuEntity account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }

        /// <summary>
        /// Inserts the rows whose primary key is new and updates the rest.
        /// </summary>
        public int SaveOrUpdate(List<OrderSkuEntity> account)
        {
            return Db.Saveable(account).ExecuteCommand();
        }
    }
    /// <summary>
    /// Manages OrderSummaryEntity rows: a lookup by handover code, the latest summary of any other
    /// code, and insert, update and save-or-update.
    /// </summary>
    public class OrderSummaryManager : DbContext<OrderSummaryEntity>
    {
        private OrderSummaryEntity _OrderSummaryEntity;

        public OrderSummaryManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OrderSummaryEntity).Name, false))
                Db.CodeFirst.InitTables<OrderSummaryEntity>();
        }

        public OrderSummaryManager(OrderSummaryEntity OrderSummaryEntity)
        {
            _OrderSummaryEntity = OrderSummaryEntity;
        }
       
        /// <summary>
        /// Returns the first summary for the handover code, or null when there is none. When
        /// billsource is blank any source matches, and since no ordering is applied, which summary
        /// comes back is left to the database if several exist.
        /// </summary>
        public OrderSummaryEntity GetOrderSummaryEntity(string changedutycode,string billsource="")
        {
            var userModel = LoginUserManager.Instance.UserEntity;
            // Matched on handover code and billsource within the user's shop and branch.
            var list = Db.Queryable<OrderSummaryEntity > ()
                .Where(it => it.shopcode == userModel.shopcode && it.branchcode == userModel.branchcode && it.changedutycode==changedutycode).WhereIF(!string.IsNullOrEmpty(billsource),it=>it.billsource==billsource).ToList();
            if (list != null && list.Count > 0)
                return list.FirstOrDefault() ?? new OrderSummaryEntity ();

            return null;

        }
        public int InsertOrderSummaryEntity(OrderSummaryEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }

        public int UpdateOrderSummaryEntity(OrderSummaryEntity account)
        {
            return Db.Updateable(account).ExecuteCommand();
        }

        public int SaveOrUpdate(OrderSummaryEntity account)
        {
            // Inserts when the primary key is new and otherwise updates the existing row.
            return Db.Saveable(account).ExecuteCommand();
        }

        /// <summary>
        /// Returns the most recent summary of any other handover code. It drops rows with the given
        /// code, sorts by id in descending order and takes the first, so the highest id counts as
        /// the latest. Example: with id 5 for code A and id 7 for code B, passing B returns the row
        /// with id 5. When nothing matches it returns a new empty entity rather than null.
        /// </summary>
        public OrderSummaryEntity GetLastOrderSummaryEntity(string changedutycode, string billsource = "")
        {
            var user = LoginUserManager.Instance.UserEntity;
            var order = Db.Queryable<OrderSummaryEntity>().Where(it => it.changedutycode != changedutycode && it.shopcode == user.shopcode && it.branchcode == user.branchcode).
                WhereIF(!string.IsNullOrEmpty(billsource),it=>it.billsource==billsource).OrderBy(t => t.id, OrderByType.Desc).First();
            if (order != null)
                return order;

            return new OrderSummaryEntity();

        }
    }
}
