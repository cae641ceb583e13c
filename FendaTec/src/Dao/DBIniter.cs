/*
 * Creates missing database tables from model classes. The parameterless DBCheck walks a fixed list
 * of model types and asks, for each one, whether a table with the class's simple name exists,
 * creating it through code-first when it does not. The list overload does the same for names
 * supplied by the caller, resolving each name by reflection to a type in the models namespace.
 * Both take their client from SugarDao.Instance and dispose it when the check ends. Tables that
 * already exist are left untouched by both methods.
 */
using SqlSugar;
using FendaTec.Models;
using System;
using System.Collections.Generic;

namespace FendaTec.Dao
{
    /// <summary>
    /// 数据初始化
    /// </summary>
    internal class DBIniter
    {
        /// <summary>
        /// Prefix that the list overload joins with a bare class name to form a type name; only
        /// that overload reads it.
        /// </summary>
        const string modelnamespace = "FendaTec.Models";

        /// <summary>
        /// 初始化数据表
        /// </summary>
        public void DBCheck()
        {
            //在多线程中测试连接次数增长异常，正常应为1次，多线程情况下会正常连接数据库数多次，会导致数据库连接过多，因此先使用dispose连接
            using (SqlSugarClient db = SugarDao.Instance)
            {
                // Every check follows one pattern: the false argument makes SqlSugar query the
                // database rather than a cached table list, and InitTables runs only when the
                // table is absent, so running DBCheck again on a complete database creates
                // nothing.
                if (!db.DbMaintenance.IsAnyTable(typeof(AssistantsEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(AssistantsEntity));

                // The name checked is the class name without its namespace, so the check finds the
                // table only when the table carries that exact name.
                if (!db.DbMaintenance.IsAnyTable(typeof(BarCodeEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BarCodeEntity));

                // BarCodeEntity2 is checked as its own table, independent of BarCodeEntity above.
                if (!db.DbMaintenance.IsAnyTable(typeof(BarCodeEntity2).Name, false))
                    db.CodeFirst.InitTables(typeof(BarCodeEntity2));
                if (!db.DbMaintenance.IsAnyTable(typeof(BarcodeStyleEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(BarcodeStyleEntity));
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

                // CommodityInfoVM is passed to code-first like the entity classes, so it also gets
                // a table named after the class.
                if (!db.DbMaintenance.IsAnyTable(typeof(CommodityInfoVM).Name, false))
                    db.CodeFirst.InitTables(typeof(CommodityInfoVM));

                if (!db.DbMaintenance.IsAnyTable(typeof(CommodityPriceEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CommodityPriceEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(ContextEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ContextEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CustomerShowConfigEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CustomerShowConfigEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DisCountDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DisCountDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DutyDataEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DutyDataEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DutyEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DutyEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(DutyRecordEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(DutyRecordEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(LinkEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(LinkEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(MemberEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(MemberEntity));

                // The checks run one after another; if InitTables throws, the method ends there,
                // later types stay unchecked, and tables created earlier remain.
                if (!db.DbMaintenance.IsAnyTable(typeof(OperationLogEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(OperationLogEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayRecordDetailEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayRecordDetailEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayRecordEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayRecordEntity));
                // RefundCommodities has no Entity suffix, and its table name is checked exactly as
                // the class is spelled.
                if (!db.DbMaintenance.IsAnyTable(typeof(RefundCommodities).Name, false))
                    db.CodeFirst.InitTables(typeof(RefundCommodities));

                if (!db.DbMaintenance.IsAnyTable(typeof(PayTypeEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PayTypeEntity));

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

                if (!db.DbMaintenance.IsAnyTable(typeof(UnitEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(UnitEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(UserEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(UserEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(Employee).Name, false))
                    db.CodeFirst.InitTables(typeof(Employee));

                if (!db.DbMaintenance.IsAnyTable(typeof(ConfigInfoEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(ConfigInfoEntity));

                if(!db.DbMaintenance.IsAnyTable(typeof(PreOrderStoredEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PreOrderStoredEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(SkuRemarkEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SkuRemarkEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(AccountEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(AccountEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(SPUIndexEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(SPUIndexEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(StockEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(StockEntity));

				if (!db.DbMaintenance.IsAnyTable(typeof(SPUClickNewEntity).Name, false))
					db.CodeFirst.InitTables(typeof(SPUClickNewEntity));

				if (!db.DbMaintenance.IsAnyTable(typeof(TerminalPayDetailEntity).Name, false))
					db.CodeFirst.InitTables(typeof(TerminalPayDetailEntity));

                // Classes from the Restaurant and ChangeDuty sub-namespaces are also checked by
                // simple name, so the namespace plays no part in the table name checked.
                if (!db.DbMaintenance.IsAnyTable(typeof(Models.Restaurant.TableBillPausesTimeEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(Models.Restaurant.TableBillPausesTimeEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(CommissionEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(CommissionEntity));

                if (!db.DbMaintenance.IsAnyTable(typeof(Models.ChangeDuty.OrderSkuEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(Models.ChangeDuty.OrderSkuEntity));
                 
                if (!db.DbMaintenance.IsAnyTable(typeof(Models.Restaurant.DeviceInfoEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(Models.Restaurant.DeviceInfoEntity));

                // Last check; a new model needs a pair like this here, and for the list overload
                // the class must sit directly in FendaTec.Models.
                if (!db.DbMaintenance.IsAnyTable(typeof(PrintLogEntity).Name, false))
                    db.CodeFirst.InitTables(typeof(PrintLogEntity));
            }
        }


        /// <summary>
        /// Creates only the named tables that are missing; each name serves both as table name and
        /// as class name. For example, "UnitEntity" is checked as table UnitEntity and resolved to
        /// FendaTec.Models.UnitEntity. A null list throws before any check.
        /// </summary>
        public void DBCheck(List<string> tablenames)
        {
            // As in the parameterless overload, the client is released when the loop finishes or
            // throws.
            using (SqlSugarClient db = SugarDao.Instance)
            {

                // Names are handled in list order; a duplicate name is checked twice but created
                // only once, because the second check finds the table.
                tablenames.ForEach((i) =>
                {
                    // Type resolution happens only for missing tables, so a name with no matching
                    // class passes silently while its table exists.
                    if (!db.DbMaintenance.IsAnyTable(i, false))
                    {
                        // Type.GetType with a namespace-qualified name searches only this assembly
                        // and mscorlib, and returns null when nothing matches. Names must
                        // therefore be bare class names in FendaTec.Models; the sub-namespace
                        // classes above cannot be reached through this overload.
                        db.CodeFirst.InitTables(Type.GetType(modelnamespace + "." + i));
                    }
                });


            }
        }

    }
}
