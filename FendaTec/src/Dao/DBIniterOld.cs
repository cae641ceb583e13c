/*
 * Creates, inside one client from SugarDao.Instance, any of a fixed set of database tables that
 * does not exist yet, using the ModelsOld entity classes plus the Dao Employee class. The
 * parameterless DBCheck tests each table by its class's short name and builds it with SqlSugar
 * CodeFirst, leaving existing tables and their data as they are. The list overload does the same
 * for table names given at run time, resolving each name to a class under modelnamespace through
 * reflection. Both methods dispose the client when they finish, so neither leaves it open for
 * later calls.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using FendaTec.Models;
using FendaTec.ModelsOld;

namespace FendaTec.Dao
{
    /// <summary>
    /// 老版本数据表初始化
    /// </summary>
    internal class DBIniterOld
    {
        /// <summary>
        /// Names passed to DBCheck(List&lt;string&gt;) resolve against the ModelsOld classes, not
        /// FendaTec.Models.
        /// </summary>
        const string modelnamespace = "FendaTec.ModelsOld";

        /// <summary>
        /// 初始化数据表
        /// </summary>
        public void DBCheck()
        {
            //在多线程中测试连接次数增长异常，正常应为1次，多线程情况下会正常连接数据库数多次，会导致数据库连接过多，因此先使用dispose连接
            using (SqlSugarClient db = SugarDao.Instance)
            {
                // Same create-if-missing rule as DBIniter, using the ModelsOld classes. Because
                // the check is by short name, a table already created from a FendaTec.Models class
                // of the same name is left as it is, and the reverse also holds.
                if (!db.DbMaintenance.IsAnyTable(typeof(AssistantsEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(AssistantsEntity));

                // BarCodeEntityManager's parameterless constructor runs the same short-name check
                // for BarCodeEntity, so whichever runs first creates the table and the other then
                // skips it.
                if (!db.DbMaintenance.IsAnyTable(typeof(BarCodeEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BarCodeEntity));

                // BarCodeEntity2 has a different short name, so it gets its own table beside
                // BarCodeEntity, not a change to that table.
                if (!db.DbMaintenance.IsAnyTable(typeof(BarCodeEntity2).Name, false))
                    db.CodeFirst.InitTables(typeof(BarCodeEntity2));

                // Each check stands alone, but an exception from InitTables ends the using block,
                // so tables checked after the failing one are not created on that call.
                if (!db.DbMaintenance.IsAnyTable(typeof(BarcodeScaleEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BarcodeScaleEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(BillCommodityEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BillCommodityEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(BillEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BillEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CashierEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CashierEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CategoryEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CategoryEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CommodityEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CommodityEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CommodityInfoVM).Name, false))
                    db.CodeFirst.InitTables(typeof(CommodityInfoVM));

                if (!db.DbMaintenance.IsAnyTable(typeof(CommodityPriceEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CommodityPriceEntity));

                // The table is created empty, so ContextEntityManager.GetContextEntity returns
                // null until SetShopcode or EditContextEntity saves a row.
                if (!db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ContextEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CustomerShowConfigEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CustomerShowConfigEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DisCountDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DisCountDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DutyDataEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DutyDataEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DutyRecordEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DutyRecordEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(LinkEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(LinkEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(MemberEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(MemberEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(OperationLogEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(OperationLogEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayRecordDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayRecordDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayRecordEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayRecordEntity));
                // The table is named exactly RefundCommodities, since the name comes from the
                // class and not from any naming pattern.
                if (!db.DbMaintenance.IsAnyTable(typeof(RefundCommodities).Name, false))
                    db.CodeFirst.InitTables(typeof(RefundCommodities));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayTypeEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayTypeEntity));

                // PluMessageEntity is created only by this initialiser, while BarcodeStyleEntity
                // and DutyEntity are created only by DBIniter.
                if (!db.DbMaintenance.IsAnyTable(typeof(PluMessageEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PluMessageEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(ProcessCommodityEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ProcessCommodityEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(ShopConfigEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ShopConfigEntity));
                if (!db.DbMaintenance.IsAnyTable(typeof(SKUEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SKUEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(SpecEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SpecEntity));
                if (!db.DbMaintenance.IsAnyTable(typeof(SPUEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SPUEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(SupplierEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SupplierEntity));

                // The ModelsOld prefix picks that namespace's UnitEntity class, but Type.Name
                // drops the namespace, so the table name is still UnitEntity.
                if (!db.DbMaintenance.IsAnyTable(typeof(ModelsOld.UnitEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ModelsOld.UnitEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(UserEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(UserEntity));

                // Employee comes from FendaTec.Dao, not ModelsOld, so both initialisers produce
                // the same Employee table.
                if (!db.DbMaintenance.IsAnyTable(typeof(Employee).Name, false))
                    db.CodeFirst.InitTables(typeof(Employee));


            }
        }

        /// <summary>
        /// Same contract as DBIniter.DBCheck(List&lt;string&gt;): a null list throws, and an empty
        /// list does nothing.
        /// </summary>
        public void DBCheck(List<string> tablenames)
        {
            // The client is disposed only after every name in the list has been handled, as in the
            // parameterless overload.
            using (SqlSugarClient db = SugarDao.Instance)
            {

                // Names are handled in list order, and an exception on one stops the loop, so
                // tables created for earlier names stay in place.
                tablenames.ForEach((i) =>
                {
                    // Here true lets SqlSugar answer from its cached table list instead of
                    // querying the database for each name.
                    if (!db.DbMaintenance.IsAnyTable(i, true))
                    {
                        // Returns null for any name not found under ModelsOld in this assembly.
                        db.CodeFirst.InitTables(Type.GetType(modelnamespace + "." + i));
                    }
                });


            }
        }

    }
}
