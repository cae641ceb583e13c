/*
 * Loads and stores shop configuration rows. GetShopConfigEntity finds the current user's row by an
 * id computed from their shop and branch codes, and the save methods upsert by primary key.
 */
using System.Collections.Generic;
using System.Linq;

namespace FendaTec.Dao {
    using SqlSugar;
    using System.Data;
    using FendaTec.Models;

    /// <summary>
    /// 门店配置管理
    /// </summary>
    public class ShopConfigEntityManager : DbContext<ShopConfigEntity> {
        private UserEntity _UserEntity;

        #region 构造
        public ShopConfigEntityManager() {
            if (Db.DbMaintenance.IsAnyTable(typeof(ShopConfigEntity).Name) == false) {
                Db.CodeFirst.InitTables<ShopConfigEntity>();
            }
        }

        /// <summary>
        /// Only this constructor supplies the user whose codes GetShopConfigEntity parses; it does
        /// not check or create the table.
        /// </summary>
        public ShopConfigEntityManager(UserEntity userEntity) {
            _UserEntity = userEntity;
        }
        #endregion

        #region 获取门店配置

        /// <summary>
        /// 获取门店配置
        /// </summary>
        public ShopConfigEntity GetShopConfigEntity() {
            // The key is the numeric sum of the two codes, not their concatenation: shopcode "100"
            // with branchcode "2" looks up id 102. A non-numeric code makes int.Parse throw a
            // FormatException.
            return Db.Queryable<ShopConfigEntity>().Where(it => it.id == (int.Parse(_UserEntity.shopcode) + int.Parse(_UserEntity.branchcode))).First();
        }
        #endregion

        #region 保存或更新门店配置
        /// <summary>
        /// 保存门店信息
        /// </summary>
        public int BulkSaveOrUpdate(List<ShopConfigEntity> list) {
            return Db.Saveable(list).ExecuteCommand();
        }

        /// <summary>
        /// Single-row counterpart of BulkSaveOrUpdate; it returns the affected row count.
        /// </summary>
        public int SaveOrUpdateShopConfig(ShopConfigEntity c) {
            return Db.Saveable(c).ExecuteCommand();
        }
        #endregion
    }
}
