/*
 * Persists cashier (CashierEntity) rows through the inherited Db client. The parameterless
 * constructor creates the table on first use, and BulkSaveOrUpdate inserts or updates a whole
 * batch by primary key.
 */
using System.Collections.Generic;

namespace FendaTec.Dao {
    using SqlSugar;
    using FendaTec.Models;

    /// <summary>
    /// 收银员
    /// </summary>
    public class CashierEntityManager : DbContext<CashierEntity> {
        private UserEntity _UserEntity;

        #region 构造
        public CashierEntityManager() {
            // The table is created only when none with the class name exists, so existing rows
            // survive repeated constructions.
            if (Db.DbMaintenance.IsAnyTable(typeof(CashierEntity).Name) == false) {
                Db.CodeFirst.InitTables<CashierEntity>();
            }
        }
        public CashierEntityManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }
        #endregion

        #region 保存或更新收银员
        /// <summary>
        /// Returns the affected row count from SqlSugar's Saveable command.
        /// </summary>
        public int BulkSaveOrUpdate(List<CashierEntity> list) {
            return Db.Saveable(list).ExecuteCommand();
        }
        #endregion
    }
}
