/*
 * Persists promoter (AssistantsEntity) rows through the inherited Db client. Construct it without
 * arguments to create the table when it is absent, then pass a batch to BulkSaveOrUpdate, which
 * inserts or updates each row by its primary key.
 */
using System.Collections.Generic;

namespace FendaTec.Dao {
    using SqlSugar;
    using FendaTec.Models;

    /// <summary>
    /// 促销员管理
    /// </summary>
    public class AssistantsEntityManager : DbContext<AssistantsEntity> {
        private UserEntity _UserEntity;

        #region 构造
        public AssistantsEntityManager() {
            // The table is looked up by the class name and built from the code-first mapping only
            // when absent, so repeat constructions leave existing data alone.
            if (Db.DbMaintenance.IsAnyTable(typeof(AssistantsEntity).Name) == false) {
                Db.CodeFirst.InitTables<AssistantsEntity>();
            }
        }
        public AssistantsEntityManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }
        #endregion

        #region 保存或更新促销员
        /// <summary>
        /// Returns the affected row count reported by SqlSugar's Saveable command.
        /// </summary>
        public int BulkSaveOrUpdate(List<AssistantsEntity> list) {
            return Db.Saveable(list).ExecuteCommand();
        }
        #endregion
    }
}
