/*
 * Rebuilds tables in the main SQLite database when their uid or id column is not reported as a
 * primary key. The rows are copied into a "<name>bak" table, the original table is dropped, a new
 * table is created from a model class through CodeFirst, and the rows are copied back before the
 * backup is dropped. RestoreOld takes its model types from FendaTec.ModelsOld. Restore takes them
 * from FendaTec.Models and also picks up backups that an earlier run left behind. CommodityInfoVM
 * is restored with an explicit column list, while every other table is restored with select *. All
 * exceptions are logged or swallowed and never reach the caller.
 */
using log4net;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FendaTec.Dao
{
    class RestoreBackupErrorTable
    {
        /// <summary>
        /// Suffix that names a backup table. For example, SKUEntity is backed up into SKUEntitybak.
        /// </summary>
        const string backup = "bak";
        /// <summary>
        /// Namespace prefix that DBCheck uses for Restore, joined to a table name to find the model
        /// class.
        /// </summary>
        private const string modelnamespace = "FendaTec.Models.";
        /// <summary>
        /// Namespace prefix that DBCheck uses for RestoreOld.
        /// </summary>
        private const string modelnamespaceold = "FendaTec.ModelsOld.";
        static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// A single static client, created when the class is first used, from the value
        /// SugarDao.ConnectionString has at that moment. Later changes to that value do not reach
        /// this client.
        /// </summary>
        static SqlSugarClient DB = new SqlSugarClient(
           new ConnectionConfig()
           {
               ConnectionString = SugarDao.ConnectionString,
               DbType = SqlSugar.DbType.Sqlite,
               IsAutoCloseConnection = true,
               InitKeyType = InitKeyType.Attribute //从特性读取主键和自增列信息
           });
        /// <summary>
        /// Rebuilds the damaged tables from the FendaTec.ModelsOld model classes.
        /// </summary>
        internal static void RestoreOld()
        {
            try
            {
                List<string> tablenames = new List<string>();
                // A table is chosen when it exists and its key column is not reported as a primary
                // key. IsPrimaryKey also returns false when the column is missing or its metadata
                // cannot be read, so those tables are rebuilt as well.
                if (DB.DbMaintenance.IsAnyTable("SPUEntity", false) && !IsPrimaryKey("SPUEntity", "uid"))
                {
                    tablenames.Add("SPUEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("SKUEntity", false) && !IsPrimaryKey("SKUEntity", "uid"))
                {
                    tablenames.Add("SKUEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CategoryEntity", false) && !IsPrimaryKey("CategoryEntity", "id"))
                {
                    tablenames.Add("CategoryEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("LinkEntity", false) && !IsPrimaryKey("LinkEntity", "id"))
                {
                    tablenames.Add("LinkEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("UnitEntity", false) && !IsPrimaryKey("UnitEntity", "id"))
                {
                    tablenames.Add("UnitEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("SpecEntity", false) && !IsPrimaryKey("SpecEntity", "id"))
                {
                    tablenames.Add("SpecEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CashierEntity", false) && !IsPrimaryKey("CashierEntity", "id"))
                {
                    tablenames.Add("CashierEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("PayTypeEntity", false) && !IsPrimaryKey("PayTypeEntity", "id"))
                {
                    tablenames.Add("PayTypeEntity");
                } 
                if (DB.DbMaintenance.IsAnyTable("SupplierEntity", false) && !IsPrimaryKey("SupplierEntity", "id"))
                {
                    tablenames.Add("SupplierEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CommodityInfoVM", false) && !IsPrimaryKey("CommodityInfoVM", "id"))
                {
                    tablenames.Add("CommodityInfoVM");
                }
                // Backups come first. BackupTable skips tables that do not exist.
                BackupTable(tablenames.ToArray());
                // The list is narrowed to tables that now have a backup. A table whose backup
                // failed is therefore neither dropped nor rebuilt.
                tablenames = GetBackTable(tablenames.ToArray());
                // Drops the originals. Every table in the list has a backup at this point.
                DeleteTableWithoutBackup(tablenames.ToArray());
                // Recreates the dropped tables from the old model types.
                DBCheck(modelnamespaceold, tablenames);
                // CommodityInfoVM is removed from the list so that the select * restore below
                // skips it. Its rows are copied by column name, which lets the new table and the
                // backup differ in column set and order.
                if (tablenames.Contains("CommodityInfoVM"))
                {
                    tablenames.Remove("CommodityInfoVM");
                    // The copy runs on a separate client from SugarDao, which the using block
                    // disposes.
                    using (SqlSugarClient db = SugarDao.Instance)
                    {
                        db.Ado.ExecuteCommand("DELETE FROM CommodityInfoVM");
                        db.Ado.ExecuteCommand("INSERT into CommodityInfoVM(shopcode,requesttime,templete58,templete80,branchcode,cashiergrant,isbranchpay,type,mbcreditrule,mbcreditrange,mbcreditrate,mbcreditpay,mbmsisrecharge,mbisrecharge,promotion,mbconfigmap,roundamount,comboactivityBasic,servertel,applypaytype,posoversell,forcedsuccession,isdiscount) select shopcode,requesttime,templete58,templete80,branchcode,cashiergrant,isbranchpay,type,mbcreditrule,mbcreditrange,mbcreditrate,mbcreditpay,mbmsisrecharge,mbisrecharge,promotion,mbconfigmap,roundamount,comboactivityBasic,servertel,applypaytype,posoversell,forcedsuccession,isdiscount  FROM CommodityInfoVM" + RestoreBackupErrorTable.backup);

                    }
                    // The backup is dropped only after the insert succeeds. If the insert throws,
                    // control jumps to the catch block and the remaining tables keep their
                    // backups.
                    DeleteBackupTable(new string[] { "CommodityInfoVM" });
                }
                // Copies the rows back into the other rebuilt tables and drops each backup after
                // its copy.
                RestoreBackupTable(tablenames.ToArray());


            }
            catch (Exception e)
            {
                // The error is logged and not rethrown. Any backups still present can be picked up
                // by Restore.
                logger.Error("RestoreErrorTable err", e);
            }
        }

        /// <summary>
        /// Rebuilds the damaged tables from the current FendaTec.Models classes. It also restores
        /// tables whose backup already existed before this call.
        /// </summary>
        internal static void Restore()
        {
            try
            {
                // The fixed set of ten tables this repair covers.
                string[] allTables = { "SPUEntity", "SKUEntity", "CommodityInfoVM", "CategoryEntity", "LinkEntity", "UnitEntity", "SpecEntity", "CashierEntity", "PayTypeEntity", "SupplierEntity" };
                // Tables that already have a "<name>bak" table before anything in this call runs.
                List<string> oldTables = GetBackTable(allTables);
                List<string> tablenames = new List<string>();
                if (DB.DbMaintenance.IsAnyTable("SPUEntity", false) && !IsPrimaryKey("SPUEntity", "uid"))
                {
                    tablenames.Add("SPUEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("SKUEntity", false) && !IsPrimaryKey("SKUEntity", "uid"))
                {
                    tablenames.Add("SKUEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CategoryEntity", false) && !IsPrimaryKey("CategoryEntity", "id"))
                {
                    tablenames.Add("CategoryEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("LinkEntity", false) && !IsPrimaryKey("LinkEntity", "id"))
                {
                    tablenames.Add("LinkEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("UnitEntity", false) && !IsPrimaryKey("UnitEntity", "id"))
                {
                    tablenames.Add("UnitEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("SpecEntity", false) && !IsPrimaryKey("SpecEntity", "id"))
                {
                    tablenames.Add("SpecEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CashierEntity", false) && !IsPrimaryKey("CashierEntity", "id"))
                {
                    tablenames.Add("CashierEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("PayTypeEntity", false) && !IsPrimaryKey("PayTypeEntity", "id"))
                {
                    tablenames.Add("PayTypeEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("SupplierEntity", false) && !IsPrimaryKey("SupplierEntity", "id"))
                {
                    tablenames.Add("SupplierEntity");
                }
                if (DB.DbMaintenance.IsAnyTable("CommodityInfoVM", false) && !IsPrimaryKey("CommodityInfoVM", "id"))
                {
                    tablenames.Add("CommodityInfoVM");
                }
                // A table that already has a backup is not backed up again, so the earlier backup
                // is the one that gets restored.
                BackupTable(tablenames.Except(oldTables).ToList().ToArray());
                // Drops every listed table that now has a backup, including those whose backup
                // came from an earlier run. Example: when SKUEntitybak exists and SKUEntity
                // already has uid as its primary key, SKUEntity is still dropped and rebuilt from
                // SKUEntitybak.
                DeleteTableWithoutBackup(GetBackTable(allTables).ToArray());
                // Union of the damaged tables and the tables with earlier backups. Every table in
                // it is recreated and refilled.
                List<string> allOldTable = tablenames.Union(oldTables).ToList();
                // Creates any of these tables that are now missing, using the current model types.
                DBCheck(modelnamespace, allOldTable);
                if (allOldTable.Contains("CommodityInfoVM"))
                {
                    allOldTable.Remove("CommodityInfoVM");
                    using (SqlSugarClient db = SugarDao.Instance)
                    {
                        db.Ado.ExecuteCommand("DELETE FROM CommodityInfoVM");
                        // The column list matches the current CommodityInfoVM model, which differs
                        // from the list RestoreOld uses.
                        db.Ado.ExecuteCommand("INSERT into CommodityInfoVM(shopcode,requesttime,branchcode,cashiergrant,promotion,mbconfigmap,comboactivityBasic,categorytrees,payTypePos) select shopcode,requesttime,branchcode,cashiergrant,promotion,mbconfigmap,comboactivityBasic,categorytrees,payTypePos  FROM CommodityInfoVM" + RestoreBackupErrorTable.backup);
                    }
                    DeleteBackupTable(new string[] { "CommodityInfoVM" });
                }
                // Refills the remaining tables from their backups and drops each backup after its
                // copy.
                RestoreBackupTable(allOldTable.ToArray());
            }
            catch (Exception e)
            {
                logger.Error("RestoreErrorTable err", e);
            }
        }

        /// <summary>
        /// Copies each existing table into "&lt;name&gt;bak". The try block wraps the whole loop,
        /// so one failure stops the backups of the tables after it, and GetBackTable later leaves
        /// those tables out.
        /// </summary>
        static void BackupTable(string[] tableNameLst)
        {
            try
            {
                foreach (string table in tableNameLst)
                {
                    if (DB.DbMaintenance.IsAnyTable(table, false))
                    {
                        DB.DbMaintenance.BackupTable(table, table + RestoreBackupErrorTable.backup);
                        logger.Info("已备份到:" + table + RestoreBackupErrorTable.backup);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("backup table err", e);
            }
        }
        /// <summary>
        /// Drops "&lt;name&gt;bak" for each given name when it exists. A failure stops the loop and
        /// is logged.
        /// </summary>
        static void DeleteBackupTable(string[] tableNameLst)
        {
            try
            {
                foreach (string table in tableNameLst)
                {
                    if (DB.DbMaintenance.IsAnyTable(table + RestoreBackupErrorTable.backup, false))
                    {
                        DB.DbMaintenance.DropTable(table + RestoreBackupErrorTable.backup);
                        logger.Info("已删除表:" + table + RestoreBackupErrorTable.backup);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("delete backup table err ", e);
            }

        }
        /// <summary>
        /// Each backup is dropped as soon as its rows are back. A table whose copy fails keeps its
        /// backup, and the other tables are still restored.
        /// </summary>
        static void RestoreBackupTable(string[] tableNameLst)
        {
            foreach (string table in tableNameLst)
            {
                try
                {
                    // Both the backup and the recreated table must exist. When DBCheck could not
                    // create the table, its backup is left in place.
                    if (DB.DbMaintenance.IsAnyTable(table + RestoreBackupErrorTable.backup, false) && DB.DbMaintenance.IsAnyTable(table, false))
                    {
                        // Empties the new table and then copies every backup row. select * assumes
                        // the new table has the same columns in the same order as the backup.
                        DB.Ado.ExecuteCommand("DELETE FROM " + table);
                        DB.Ado.ExecuteCommand("INSERT into " + table + " select * FROM " + table + backup);
                        DeleteBackupTable(new string[] { table });
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged at Info level and the loop moves on to the next table.
                    logger.Info("RestoreBackupTable err", e);
                }
            }
        }
        /// <summary>
        /// Drops each named table that exists. Exceptions are swallowed silently, and the first
        /// failure ends the loop. The callers pass only tables that have a backup.
        /// </summary>
        static void DeleteTableWithoutBackup(string[] tableNameList)
        {
            try
            {
                foreach (string tablename in tableNameList)
                {
                    if (DB.DbMaintenance.IsAnyTable(tablename, false))
                    {
                        DB.DbMaintenance.DropTable(tablename);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Returns the base names, without the suffix, whose "&lt;name&gt;bak" table exists, in
        /// input order. Example: with only UnitEntitybak present, ["SKUEntity", "UnitEntity"] gives
        /// ["UnitEntity"].
        /// </summary>
        static List<string> GetBackTable(string[] tablenames)
        {
            List<string> back = new List<string>();
            foreach (string tablename in tablenames)
            {
                if (DB.DbMaintenance.IsAnyTable(tablename + backup, false))
                {
                    back.Add(tablename);
                }
            }
            return back;
        }
        /// <summary>
        /// The model type is found by name, for example "FendaTec.Models." + "UnitEntity", so table
        /// names must match class names. Type.GetType without an assembly name only looks in the
        /// calling assembly and mscorlib.
        /// </summary>
        static void DBCheck(string modelnamespace, List<string> tablenames)
        {
            // Only missing tables are created, so a table that still exists keeps its current
            // schema.
            tablenames.ForEach(i =>
            {
                if (!DB.DbMaintenance.IsAnyTable(i, false))
                {
                    DB.CodeFirst.InitTables(Type.GetType(modelnamespace + i));
                }
            });
        }
        /// <summary>
        /// Returns true only when the named column exists and is marked as the primary key. A
        /// missing column or a failed metadata read gives false, and the failure is logged.
        /// </summary>
        static bool IsPrimaryKey(string tablename, string columnname)
        {
            bool result = false;
            try
            {
                // The column name is compared with ordinal, case-sensitive equality.
                DbColumnInfo dbColumnInfo = DB.DbMaintenance.GetColumnInfosByTableName(tablename, false).Find(i => i.DbColumnName == columnname);
                if (dbColumnInfo != null)
                {
                    result = dbColumnInfo.IsPrimarykey;
                }
            }
            catch (Exception e)
            {
                logger.Error("RestoreBackupErrorTable IsPrimaryKey err", e);
            }
            return result;
        }

    }

}
