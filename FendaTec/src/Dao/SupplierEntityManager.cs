/*
 * Persists supplier (SupplierEntity) rows through the inherited Db client. The parameterless
 * constructor creates the table when absent, and BulkSaveOrUpdate inserts or updates a batch by
 * primary key.
 */
using System.Collections.Generic;

namespace FendaTec.Dao {
    using SqlSugar;
    using FendaTec.Models;

    /// <summary>
    /// 供应商
    /// </summary>
    public class SupplierEntityManager : DbContext<SupplierEntity> {
        private UserEntity _UserEntity;

        #region 构造
        public SupplierEntityManager() {
            // Creates the table only when none with the class name exists, leaving existing
            // supplier rows intact.
            if (Db.DbMaintenance.IsAnyTable(typeof(SupplierEntity).Name) == false) {
                Db.CodeFirst.InitTables<SupplierEntity>();
            }
        }
        public SupplierEntityManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }
        #endregion

        #region 保存或更新供应商
        /// <summary>
        /// Returns the affected row count from SqlSugar's Saveable command.
        /// </summary>
        public int BulkSaveOrUpdate(List<SupplierEntity> list) {
            return Db.Saveable(list).ExecuteCommand();
        }
        #endregion
    }
}
